/*
 * Fallback handler with no platform backend: achievement state lives only on the Achievement
 * objects, and only editor runs log each action. Init reports success at once and sets the
 * language from the general config.
 */
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    public class PlatformHandlerStandalone : PlatformHandler, IAchievementHandler
    {
        public override void Init()
        {
            gameObject.SetActive(true);
			TriggerOnInit(this, true);
			API.LocalizationManager.SetLanguage(API.Settings.GetGeneralConfig().GetLanguage());
        }

        #region IAchievementHandler

        public void ResetAchievement(Achievement achievement)
        {
            // Reset only logs, and only in the editor. The achievement's unlocked flag is left as
            // it is.
            if (Application.isEditor)
            {
                Debug.Log("Reset Achievements");
            }
        }

        public bool CheckAchievementState(Achievement achievement)
        {
            // Reads the unlocked flag kept on the Achievement object itself.
            return achievement.GetUnlocked();
        }

        public void UnlockAchievement(Achievement achievement)
        {
            achievement.SetUnlocked(true);
            if (Application.isEditor)
            {
                Debug.Log("Achievement Unlocked: " + achievement.GetIdentifier());
            }
        }

        public void ProgressAchievement(Achievement achievement)
        {
            achievement.Progress();
            if (Application.isEditor)
            {
                Debug.Log("Achievement Progressed: " + achievement.GetIdentifier());
            }
            // Unlocks only when current progress equals the required count exactly, for example 3
            // of 3.
            if (achievement.GetCurrentProgress() == achievement.GetRequiredProgress())
            {
                UnlockAchievement(achievement);
            }
        }

        public int GetAchievementProgress(Achievement achievement)
        {
            return achievement.GetCurrentProgress();
        }

        #endregion

        public void BlowUpBarrel(FireInTheHoleProgress barrel)
        {
            if (Application.isEditor)
            {
                Debug.Log("Blew up barrel: " + barrel.attributeIdentifier);
            }
        }

        public int GetStat(string statId)
        {
            // This handler has no stat storage, so every stat reads as 0.
            return 0;
        }
    }
}
