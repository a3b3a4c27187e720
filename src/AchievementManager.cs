/*
 * Reports four achievements to whatever IAchievementHandler the current platform handler is. Each
 * public trigger goes through Report, which skips when there is no handler or when the achievement
 * is already unlocked, either locally or on the platform. Otherwise it unlocks a plain
 * achievement, or loads the platform's stored progress before asking the handler to count a step
 * of a progress one. The four are built as plain achievements, though their serialized fields can
 * carry other values.
 */
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// Reports the game's achievements to the current platform's handler (Logic.GetPlatformHandler()).
    /// </summary>
    public sealed class AchievementManager : MonoBehaviour
    {
        [SerializeField]
        private Achievement soundOfSilence = new Achievement("SOUND_OF_SILENCE");
        [SerializeField]
        private Achievement fullThrottle = new Achievement("FULL_THROTTLE");
        [SerializeField]
        private Achievement over9k = new Achievement("OVER_9000");
        [SerializeField]
        private Achievement burnItem = new Achievement("BURN_ITEM");

        private float currentPlayTime = 0f;

        private void Update()
        {
            // Accumulates frame time each frame; SetCurrentPlayTime replaces the running total.
            currentPlayTime += Time.deltaTime;
        }

        /// <summary>
        /// Sets the play time counted since the start of the run (the intro resets it).
        /// </summary>
        public void SetCurrentPlayTime(float time)
        {
            currentPlayTime = time;
        }

        public void SoundOfSilence()
        {
            Report(soundOfSilence);
        }

        public void FullThrottle()
        {
            Report(fullThrottle);
        }

        public void Over9k()
        {
            Report(over9k);
        }

        public bool IsOver9kUnlocked()
        {
            IAchievementHandler handler = GetHandler();
            // True when either the local flag or the platform says unlocked; without a handler
            // only the local flag counts.
            return over9k.GetUnlocked() || (handler != null && handler.CheckAchievementState(over9k));
        }

        public void BurnItem()
        {
            Report(burnItem);
        }

        /// <summary>
        /// Unlocks the achievement, or counts one step of a progress achievement; an unlocked one is left alone.
        /// </summary>
        private void Report(Achievement achievement)
        {
            IAchievementHandler handler = GetHandler();
            // The checks run in order, so the platform is only queried when a handler exists and
            // the local copy is not yet unlocked.
            if (handler == null || achievement.GetUnlocked() || handler.CheckAchievementState(achievement))
            {
                return;
            }

            if (achievement.IsProgressAchievement())
            {
                // Syncs the local count with the platform's stored value, clamped by
                // SetCurrentProgress to 0..required (stored 7 of 5 becomes 5), before the step is
                // counted.
                achievement.SetCurrentProgress(handler.GetAchievementProgress(achievement));
                handler.ProgressAchievement(achievement);
            }
            else
            {
                handler.UnlockAchievement(achievement);
            }
        }

        private IAchievementHandler GetHandler()
        {
            // Null both when API.Logic is missing and when the platform handler is not an
            // IAchievementHandler; both cases log the warning below.
            IAchievementHandler handler = API.Logic != null ? API.Logic.GetPlatformHandler() as IAchievementHandler : null;
            if (handler == null)
            {
                Debug.LogWarning("AchievementManager: the platform has no achievement handler");
            }
            return handler;
        }
    }
}
