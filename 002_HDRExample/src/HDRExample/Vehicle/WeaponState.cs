namespace HDRExample.Vehicle
{
    /// <summary>
    /// Whether a car holds no weapon, one ready to fire, or one in use.
    /// </summary>
    public enum WeaponState
    {
        None,
        Ready,
        Active
    }
}
