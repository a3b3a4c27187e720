namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// Which background texture is currently shown.
    /// </summary>
    public enum BackgroundFadePosition
    {
        Texture1,
        Texture2
    }
}
