namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// Direction in which a leash pushes the vehicle.
    /// </summary>
    public enum VehicleLeashDirection
    {
        Left,
        Right
    }
}
