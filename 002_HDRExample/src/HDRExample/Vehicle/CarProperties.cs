namespace HDRExample.Vehicle
{
    /// <summary>
    /// What CarFactory builds: which car and who drives it.
    /// </summary>
    public struct CarProperties
    {
        public CarType car;
        public ControllerType controller;
    }
}
