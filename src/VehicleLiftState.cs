namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// State of the vehicle's lift.
    /// </summary>
    public enum VehicleLiftState
    {
        Down,
        GoingUp,
        Up,
        GoingDown
    }
}
