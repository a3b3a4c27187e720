/// <summary>
/// The quality modes of the settings menu; the value is the QualitySettings level.
/// </summary>
public enum SettingsQualityMode
{
    Low = 0,
    Medium = 1,
    High = 2
}
