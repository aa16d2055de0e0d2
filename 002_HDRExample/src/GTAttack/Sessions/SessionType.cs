namespace GTAttack.Sessions
{
    /// <summary>
    /// The kind of a session: played on this machine only, or over LIVE.
    /// </summary>
    public enum SessionType
    {
        SinglePlayer,
        WideAreaNetwork
    }
}
