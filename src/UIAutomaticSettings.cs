/*
 * Picks graphics settings by measuring frame rate. With vsync off it tries High quality and keeps
 * it with 60 fps vsync if the averaged rate reaches 59; otherwise it drops to Medium, measures
 * again, and chooses 60 or 30 fps vsync. A run starts only when the general config's automatic
 * flag is set, and the flag is cleared once the run finishes. Stop aborts a run and applies Medium
 * quality with 60 fps vsync instead.
 */
using Alvitec.Toolset;
using System.Collections;
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    public class UIAutomaticSettings : MonoBehaviour
    {
        #region Variables
        [Header("Automatic Settings")]
        [SerializeField] private int sampleCount = 3;
        [SerializeField] private float timeBetweenSamples = 1f;

        [SerializeField] private FPSCounter fpsCounter = default;
        private float currentFpsCount = 0;
        private int[] fpsSamples;
        private WaitForSeconds yieldBetweenSamples;
        private bool isRunning = false;
        #endregion

        public void SetSettings()
        {
            if (API.Settings.GetGeneralConfig().GetAutomaticSettings())
            {
                // The sample buffer and the wait are built here from the serialized values, so
                // GetSamples depends on SetSettings having run first.
                this.fpsSamples = new int[this.sampleCount];
                this.yieldBetweenSamples = new WaitForSeconds(timeBetweenSamples);
                StartCoroutine(AutomaticSettings());
            }
        }

        private IEnumerator AutomaticSettings()
        {
            isRunning = true;
            yield return Waiter.waitFor2Second;

            API.Logic.SetVsync(SettingsVSyncOptions.vSyncOff);
            API.Logic.SetQuality(SettingsQualityMode.High);

            yield return StartCoroutine(GetSamples());

            if (this.currentFpsCount >= 59)
            {
                API.Logic.SetVsync(SettingsVSyncOptions.vSync60fps);
            }
            else
            {
                API.Logic.SetQuality(SettingsQualityMode.Medium);

                yield return StartCoroutine(GetSamples());

                if (this.currentFpsCount >= 59)
                {
                    API.Logic.SetVsync(SettingsVSyncOptions.vSync60fps);
                }
                else
                {
                    API.Logic.SetVsync(SettingsVSyncOptions.vSync30fps);
                }
            }

            SetToDone();
            isRunning = false;
        }

        private IEnumerator GetSamples()
        {
            fpsCounter.enabled = true;
            yield return Waiter.waitFor1Second;

            // Takes sampleCount readings spaced timeBetweenSamples apart; readings of 58, 60 and
            // 61 average to about 59.7, which passes the 59 threshold.
            for (int i = 0; i < this.fpsSamples.Length; i++)
            {
                this.fpsSamples[i] = fpsCounter.AverageFPS;
                yield return yieldBetweenSamples;
            }

            fpsCounter.enabled = false;

            float fps = 0;

            for (int i = 0; i < fpsSamples.Length; i++)
            {
                fps += fpsSamples[i];
            }

            // With sampleCount 0 this is 0/0, a NaN that fails both threshold checks and ends in
            // Medium quality with 30 fps vsync.
            currentFpsCount = fps / fpsSamples.Length;
        }

        public bool IsRunngin()
        {
            return isRunning;
        }

        public void Stop()
        {
            // Stopping does not clear the config flag, so a later SetSettings call runs the
            // measurement again.
            StopAllCoroutines();
            isRunning = false;
            API.Logic.SetVsync(SettingsVSyncOptions.vSync60fps);
            API.Logic.SetQuality(SettingsQualityMode.Medium);
            fpsCounter.enabled = false;
        }

        public void SetToDone()
        {
            API.Settings.GetGeneralConfig().SetAutomaticSettings(false);
        }
    }
}
