namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// State of the sail.
    /// </summary>
    public enum VehicleSailState
    {
        Closed,
        Opening,
        Open,
        Closing
    }
}
