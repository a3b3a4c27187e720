/*
 * Merges stored settings over the serialized defaults and writes them back when they change. Load
 * runs once, from Awake or from whichever of GetGeneralConfig and GetDemoConfig is called first.
 * It reads each "key=value" line of the file through Apply into the two configs, and only then
 * hooks both configs' onChange to Save. From then on any setter that changes a value rewrites the
 * whole file, and the layer config is never part of it.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// Holds the game's settings. The values the menus change are stored in a file under
    /// Application.persistentDataPath and read again at the next start.
    /// </summary>
    public sealed class Settings : MonoBehaviour
    {
        /// <summary>
        /// Only the file name; GetFilePath places it under Application.persistentDataPath for both
        /// reading and writing.
        /// </summary>
        [SerializeField]
        private string fileName = "settings.cfg";
        [SerializeField]
        private SettingsGeneralConfig generalConfig = new SettingsGeneralConfig();
        [SerializeField]
        private SettingsDemoConfig demoConfig = new SettingsDemoConfig();
        [SerializeField]
        private SettingsLayerConfig layerConfig = new SettingsLayerConfig();

        /// <summary>
        /// Set on the first Load, so the file is read once per component even when the getters run
        /// before Awake.
        /// </summary>
        private bool isLoaded = false;

        private void Awake()
        {
            Load();
        }

        /// <summary>
        /// Returns the general settings (usable before Awake: the stored values are read on first use).
        /// </summary>
        public SettingsGeneralConfig GetGeneralConfig()
        {
            // Calling Load here lets other components read the stored values even when their Awake
            // runs before this one's.
            Load();
            return generalConfig;
        }

        /// <summary>
        /// Returns the demo settings (usable before Awake).
        /// </summary>
        public SettingsDemoConfig GetDemoConfig()
        {
            Load();
            return demoConfig;
        }

        /// <summary>
        /// No Load here: the layer config is never read from or written to the file.
        /// </summary>
        public SettingsLayerConfig GetLayerConfig()
        {
            return layerConfig;
        }

        /// <summary>
        /// The file the changed settings are kept in.
        /// </summary>
        private string GetFilePath()
        {
            return Path.Combine(Application.persistentDataPath, fileName);
        }

        /// <summary>
        /// Reads the stored values over the defaults, once.
        /// </summary>
        private void Load()
        {
            if (isLoaded)
            {
                return;
            }
            // Set before reading, so a missing or unreadable file is not tried again and the
            // defaults stand.
            isLoaded = true;

            string path = GetFilePath();
            if (File.Exists(path))
            {
                try
                {
                    foreach (string line in File.ReadAllLines(path))
                    {
                        // Only the first '=' splits, so "key=a=b" gives the value "a=b". Lines
                        // without '=' or starting with it (split -1 or 0) are skipped, and both
                        // sides are trimmed, so "volume = 0.8" reads as volume and 0.8.
                        int split = line.IndexOf('=');
                        if (split > 0)
                        {
                            Apply(line.Substring(0, split).Trim(), line.Substring(split + 1).Trim());
                        }
                    }
                }
                catch (Exception e)
                {
                    // Values applied before the failing line are kept; the rest stay at their
                    // defaults.
                    Debug.LogWarning("Settings: could not read " + path + " (" + e.Message + ")");
                }
            }

            // Hooked only after the file is read, so the setters Apply calls do not write the file
            // back while it is being loaded.
            generalConfig.onChange = Save;
            demoConfig.onChange = Save;
        }

        private void Apply(string key, string value)
        {
            bool b;
            float f;
            bool isBool = bool.TryParse(value, out b);
            // Both parses are tried for every key. Invariant culture matches Save, so "0.5" reads
            // the same under any system locale. Unknown keys and values that fail to parse are
            // ignored, leaving the default.
            bool isFloat = float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f);

            switch (key)
            {
                case "vsync":
                    SettingsVSyncOptions vsync;
                    // Enum values are parsed by the names Save writes, e.g. vSync60fps.
                    if (Enum.TryParse(value, out vsync)) generalConfig.SetVsync(vsync);
                    break;
                case "quality":
                    SettingsQualityMode quality;
                    if (Enum.TryParse(value, out quality)) generalConfig.SetQuality(quality);
                    break;
                case "language":
                    SystemLanguage language;
                    if (Enum.TryParse(value, out language)) generalConfig.SetLanguage(language);
                    break;
                case "volume":
                    // SetVolume clamps, so a stored 1.5 becomes 1.
                    if (isFloat) generalConfig.SetVolume(f);
                    break;
                case "brightness":
                    if (isFloat) generalConfig.SetBrightness(f);
                    break;
                case "vibration":
                    if (isBool) generalConfig.SetVibration(b);
                    break;
                case "azertyLayout":
                    if (isBool) generalConfig.SetAzertyLayout(b);
                    break;
                case "musicOn":
                    if (isBool) generalConfig.SetMusicOn(b);
                    break;
                case "savingImgOn":
                    if (isBool) generalConfig.SetSavingImgOn(b);
                    break;
                case "automaticSettings":
                    if (isBool) generalConfig.SetAutomaticSettings(b);
                    break;
                case "demoEnabled":
                    if (isBool) demoConfig.SetEnabled(b);
                    break;
                case "demoAutomaticRestart":
                    if (isBool) demoConfig.SetAutomaticRestart(b);
                    break;
            }
        }

        /// <summary>
        /// Writes the values the menus change, one "key=value" a line.
        /// </summary>
        private void Save()
        {
            // Bools are written as True or False, which bool.TryParse reads back; enums are
            // written by name and floats in invariant culture. Every value is written each time,
            // not only the changed one.
            CultureInfo c = CultureInfo.InvariantCulture;
            string[] lines =
            {
                "vsync=" + generalConfig.GetVsync(),
                "quality=" + generalConfig.GetQuality(),
                "language=" + generalConfig.GetLanguage(),
                "volume=" + generalConfig.GetVolume().ToString(c),
                "brightness=" + generalConfig.GetBrightness().ToString(c),
                "vibration=" + generalConfig.GetVibration(),
                "azertyLayout=" + generalConfig.GetAzertyLayout(),
                "musicOn=" + generalConfig.GetMusicOn(),
                "savingImgOn=" + generalConfig.GetSavingImgOn(),
                "automaticSettings=" + generalConfig.GetAutomaticSettings(),
                "demoEnabled=" + demoConfig.GetEnabled(),
                "demoAutomaticRestart=" + demoConfig.GetAutomaticRestart()
            };

            try
            {
                // Creates the folder if it is missing and leaves an existing one as is. A failed
                // write only logs, and the settings in memory remain.
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllLines(GetFilePath(), lines);
            }
            catch (Exception e)
            {
                Debug.LogWarning("Settings: could not write " + GetFilePath() + " (" + e.Message + ")");
            }
        }
    }
}
