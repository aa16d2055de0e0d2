namespace HDRExample.Vehicle
{
    /// <summary>
    /// The nine power-ups, in the order of PlayerWeaponComponent's weapon names (picked with Random.Next(9), sent as a byte).
    /// </summary>
    public enum Weapons
    {
        Horsepower = 0,
        Cannon,
        Shield,
        Mine,
        Absorb,
        PaceCar,
        ResetLap,
        InvertControls,
        InvertView
    }
}
