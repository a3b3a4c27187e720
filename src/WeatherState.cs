namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// Load state of a weather.
    /// </summary>
    public enum WeatherState
    {
        Unloaded,
        Loaded,
        Idle
    }
}
