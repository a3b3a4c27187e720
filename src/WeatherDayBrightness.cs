namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// Brightness of the day set by the light of a weather.
    /// </summary>
    public enum WeatherDayBrightness
    {
        Day,
        Dusk,
        Night,
        Dawn,
        Reset
    }
}
