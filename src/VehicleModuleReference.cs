namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// Index of a vehicle module in the order of Vehicle's modules (GetAllControls casts ints).
    /// </summary>
    public enum VehicleModuleReference
    {
        Motor,
        Sail,
        Lift,
        Oven,
        Hydrant,
        LeashBack,
        LeashFront,
        Ramp,
        FrontLight,
        Cabine,
        ItemCollector,
        MotorUpgrade,
        RepairStation
    }
}
