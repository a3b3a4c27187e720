/// <summary>
/// The vsync modes of the settings menu; the value is QualitySettings.vSyncCount.
/// </summary>
public enum SettingsVSyncOptions
{
    vSyncOff = 0,
    vSync60fps = 1,
    vSync30fps = 2
}
