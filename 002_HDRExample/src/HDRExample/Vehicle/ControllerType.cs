namespace HDRExample.Vehicle
{
    /// <summary>
    /// Who drives a car: the computer, a remote (network) player, player one or player two.
    /// </summary>
    public enum ControllerType
    {
        AI,
        Ghost,
        Player,
        Player2
    }
}
