namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// State of the vehicle's ramp.
    /// </summary>
    public enum VehicleRampState
    {
        Closed,
        Moving,
        Open,
        Anchor
    }
}
