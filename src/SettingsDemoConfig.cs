using UnityEngine;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// Settings for demo installations (fairs, kiosks).
    /// </summary>
    [System.Serializable]
    public sealed class SettingsDemoConfig
    {
        [SerializeField]
        private bool enabled = false;
        [SerializeField]
        private bool automaticRestart = false;

        /// <summary>
        /// Seconds without input after which the game restarts itself (with automatic restart on).
        /// </summary>
        public float restartIdleTime = 120f;

        /// <summary>
        /// Called when a stored value changes (Settings writes its file).
        /// </summary>
        [System.NonSerialized]
        public System.Action onChange;

        public bool GetEnabled()
        {
            return enabled;
        }

        public void SetEnabled(bool state)
        {
            if (enabled != state)
            {
                enabled = state;
                Changed();
            }
        }

        public bool GetAutomaticRestart()
        {
            return automaticRestart;
        }

        public void SetAutomaticRestart(bool state)
        {
            if (automaticRestart != state)
            {
                automaticRestart = state;
                Changed();
            }
        }

        private void Changed()
        {
            if (onChange != null)
            {
                onChange();
            }
        }
    }
}
