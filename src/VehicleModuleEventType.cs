namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// The kind of a module's health or fire state change; Event and OnStateChange name the entering of a state.
    /// </summary>
    public enum VehicleModuleEventType
    {
        Enter,
        Exit,
        Event = Enter,
        OnStateChange = Enter
    }
}
