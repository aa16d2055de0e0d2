namespace HDRExample.Vehicle
{
    /// <summary>
    /// The six cars, in the order the car select and lobby screens list them (Enzo is shown as GT9).
    /// </summary>
    public enum CarType
    {
        Enzo = 0,
        Atilog,
        Liga,
        Mumati,
        Pakas,
        Paralo
    }
}
