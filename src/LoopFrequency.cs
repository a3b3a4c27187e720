namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// How often a weather property loops after its transition.
    /// </summary>
    public enum LoopFrequency
    {
        None,
        FixedUpdate,
        Update,
        Seconds,
        Fps10,
        Fps30,
        Fps60
    }
}
