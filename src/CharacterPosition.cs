namespace Alvitec.FarLoneSails
{
    /// <summary>Where the character is: at its start, on the vehicle or on the field.</summary>
    public enum CharacterPosition
    {
        /// <summary>
        /// First member, so an unset field of this type reads as Start.
        /// </summary>
        Start,
        OnVehicle,
        OnField
    }
}
