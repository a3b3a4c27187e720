/*
 * Turns quality-mode changes into one of three UnityEvents, and is registered with the logic only
 * while enabled. With fireOnStart set, Start also fires the event for the stored quality once, so
 * objects match the setting before any change happens.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// QualityListener
    /// </summary>
    public class LogicQualityListener : MonoBehaviour 
    {
        [SerializeField]
        private UnityEvent onQualityLow;
        [SerializeField]
        private UnityEvent onQualityMedium;
        [SerializeField]
        private UnityEvent onQualityHigh;

        [SerializeField]
        private bool fireOnStart = true;

        private void OnEnable()
        {
            // Without a logic object nothing is registered, and the component then reacts only
            // through fireOnStart.
            if (API.Logic != null)
            {
                API.Logic.AddOnQualityChangeListener(OnQualityChange);
            }
        }

        private void OnDisable()
        {
            if (API.Logic != null)
            {
                API.Logic.RemoveOnQualityChangeListener(OnQualityChange);
            }
        }

        private void Start()
        {
            if (fireOnStart)
            {
                OnQualityChange(API.Settings.GetGeneralConfig().GetQuality());
            }
        }

        private void OnQualityChange(SettingsQualityMode mode)
        {
            // Any mode other than these three raises no event.
            switch (mode)
            {
                case SettingsQualityMode.Low:
                    onQualityLow.Invoke();
                    break;
                case SettingsQualityMode.Medium:
                    onQualityMedium.Invoke();
                    break;
                case SettingsQualityMode.High:
                    onQualityHigh.Invoke();
                    break;
            }
        }
    }
}
