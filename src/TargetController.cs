namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// Controller layout shown to the player.
    /// </summary>
    public enum TargetController
    {
        Keyboard,
        Xbox,
        Playstation
    }
}
