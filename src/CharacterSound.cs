/*
 * Drives two FMOD event parameters on the character. The walk surface parameter takes its value
 * from the active WalkSoundSetting, and the dying speed parameter gets the dying progress passed
 * straight through. Start falls back to the default setting only when no setting was applied
 * before it ran, so a surface applied earlier is kept.
 */
using System;
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// Sounds of the character: the walk sound follows the ground surface, the dying sound its progress.
    /// </summary>
    public sealed class CharacterSound : MonoBehaviour
    {
        /// <summary>Walk sound of a ground surface.</summary>
        [Serializable]
        public class WalkSoundSetting
        {
            [Tooltip("Value of the walk sound's surface parameter.")]
            public float surface = 0f;
        }

        [SerializeField] private FmodEventParameter walkSurfaceParameter;
        [SerializeField] private FmodEventParameter dyingSpeedParameter;
        [SerializeField] private WalkSoundSetting defaultWalkSoundSetting = new WalkSoundSetting();

        private WalkSoundSetting walkSoundSetting;

        private void Start()
        {
            if (walkSoundSetting == null)
            {
                SetDefaultWalkSoundSettings();
            }
        }

        public void SetWalkSoundSettings(WalkSoundSetting setting)
        {
            // A null setting is ignored, which keeps the current setting and its parameter value.
            if (setting == null)
            {
                return;
            }
            // The setting is stored even when the parameter reference is missing; only the sound
            // update is skipped then.
            walkSoundSetting = setting;
            if (walkSurfaceParameter != null)
            {
                walkSurfaceParameter.SetAndUpdateParameter(setting.surface);
            }
        }

        public void SetDefaultWalkSoundSettings()
        {
            SetWalkSoundSettings(defaultWalkSoundSetting);
        }

        /// <param name="progress">Dying progress, 0..1.</param>
        public void SetDyingSpeed(float progress)
        {
            if (dyingSpeedParameter != null)
            {
                dyingSpeedParameter.SetAndUpdateParameter(progress);
            }
        }
    }
}
