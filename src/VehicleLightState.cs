namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// State of the vehicle's front light.
    /// </summary>
    public enum VehicleLightState
    {
        Off,
        On,
        Broken
    }
}
