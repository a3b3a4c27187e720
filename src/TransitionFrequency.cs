namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// How often a weather property samples its transition.
    /// </summary>
    public enum TransitionFrequency
    {
        FixedUpdate,
        Update,
        FPS,
        Fps10,
        Fps30,
        Fps60
    }
}
