namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// Kind of ground under the vehicle's wheels.
    /// </summary>
    public enum GroundTypeVehicle
    {
        /// <summary>
        /// First member, so an unset field of this type reads as Asphalt.
        /// </summary>
        Asphalt,
        Sand
    }
}
