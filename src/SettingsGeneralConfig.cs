/*
 * Keeps the general settings as private serialized fields behind getter and setter pairs. Each
 * setter goes through Set, which stores the value and calls onChange only when it differs from the
 * current one, so the file Settings writes is rewritten only on real changes. targetFrameRate and
 * runInBackground are plain public fields: they bypass Set and never fire onChange.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// The general settings of the game (graphics, sound, controls, language).
    /// The serialized values are the defaults; Settings keeps the changed ones between runs.
    /// </summary>
    [System.Serializable]
    public sealed class SettingsGeneralConfig
    {
        /// <summary>
        /// Frame rate used while vsync is off.
        /// </summary>
        public int targetFrameRate = 60;
        public bool runInBackground = true;

        [SerializeField]
        private SettingsVSyncOptions vsync = SettingsVSyncOptions.vSync60fps;
        [SerializeField]
        private SettingsQualityMode quality = SettingsQualityMode.Medium;
        [SerializeField]
        private float volume = 1f;
        [SerializeField]
        private float brightness = 0.5f;
        [SerializeField]
        private bool vibration = true;
        [SerializeField]
        private SystemLanguage language = SystemLanguage.English;
        [SerializeField]
        private bool azertyLayout = false;
        [SerializeField]
        private bool musicOn = true;
        [SerializeField]
        private bool savingImgOn = true;
        [SerializeField]
        private bool automaticSettings = true;

        /// <summary>
        /// Called when a stored value changes (Settings writes its file).
        /// </summary>
        [System.NonSerialized]
        public System.Action onChange;

        public SettingsVSyncOptions GetVsync() { return vsync; }
        /// <summary>
        /// Setters only change the stored value; nothing in this class applies vsync or quality to
        /// QualitySettings.
        /// </summary>
        public void SetVsync(SettingsVSyncOptions option) { Set(ref vsync, option); }

        public SettingsQualityMode GetQuality() { return quality; }
        public void SetQuality(SettingsQualityMode mode) { Set(ref quality, mode); }

        public float GetVolume() { return volume; }
        /// <summary>
        /// Clamped before comparing: with volume already 1, SetVolume(1.4) stores 1 and fires no
        /// onChange.
        /// </summary>
        public void SetVolume(float value) { Set(ref volume, Mathf.Clamp01(value)); }

        public float GetBrightness() { return brightness; }
        /// <summary>
        /// Brightness is held between 0 and 1 the same way, with a default of 0.5.
        /// </summary>
        public void SetBrightness(float value) { Set(ref brightness, Mathf.Clamp01(value)); }

        public bool GetVibration() { return vibration; }
        public void SetVibration(bool state) { Set(ref vibration, state); }

        public SystemLanguage GetLanguage() { return language; }
        public void SetLanguage(SystemLanguage lang) { Set(ref language, lang); }

        public bool GetAzertyLayout() { return azertyLayout; }
        public void SetAzertyLayout(bool state) { Set(ref azertyLayout, state); }

        public bool GetMusicOn() { return musicOn; }
        public void SetMusicOn(bool state) { Set(ref musicOn, state); }

        public bool GetSavingImgOn() { return savingImgOn; }
        public void SetSavingImgOn(bool state) { Set(ref savingImgOn, state); }

        public bool GetAutomaticSettings() { return automaticSettings; }
        public void SetAutomaticSettings(bool state) { Set(ref automaticSettings, state); }

        private void Set<T>(ref T field, T value)
        {
            // EqualityComparer<T>.Default compares enums, bools and floats by value. For floats
            // the test is exact, so any difference, however small, counts as a change.
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                if (onChange != null)
                {
                    // Called after the field is written, so a handler such as Settings.Save reads
                    // the new value.
                    onChange();
                }
            }
        }
    }
}
