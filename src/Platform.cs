namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// The platforms the game is built for; picks the PlatformHandler in Logic.
    /// </summary>
    public enum Platform
    {
        Standalone,
        Steam,
        GoG,
        XboxOne,
        PlayStation
    }
}
