/*
 * Connects the game to Steam through Steamworks' SteamUserStats and maps Steam's language setting
 * onto Unity's SystemLanguage. Init activates the SteamManager object and starts a coroutine that
 * waits until SteamManager reports it is initialised. The coroutine then signals success and
 * applies the Steam language. The achievement methods mirror each change on the Achievement object
 * and in Steam stats, and those that change state end with StoreStats.
 */
using System.Collections;
using Steamworks;
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    public class PlatformHandlerSteam : PlatformHandler, IAchievementHandler
    {
        [SerializeField]
        private SteamManager steamManager;

        public  override void Init()
        {
            steamManager.gameObject.SetActive(true);
            StartCoroutine(WaitForSteamManager());
        }

        private IEnumerator WaitForSteamManager()
        {
            // We need to skip one frame because otherwise SteamManager is not initialized yet
            yield return null;

            Debug.Log("Wait for SteamManager");

            // Polls once per frame with no time limit, so init success is reported only after
            // Steam is ready.
            while (!SteamManager.Initialized)
            {
                yield return null;
            }
            
            TriggerOnInit(this, true);

            API.LocalizationManager.SetLanguage(GetSteamLanguage());

            yield break;
        }

        public SystemLanguage GetSteamLanguage()
        {
            // If called before Steam is ready, this falls back to English, the same result as any
            // language string not listed below.
            if (!SteamManager.Initialized) return SystemLanguage.English;

            // The cases are the API language names Steam returns, and each one maps to a
            // SystemLanguage; for example "brazilian" gives Portuguese.
            switch (SteamApps.GetCurrentGameLanguage())
            {
                case "english":
                    return SystemLanguage.English;
                case "german":
                    return SystemLanguage.German;
                case "french":
                    return SystemLanguage.French;
                case "italian":
                    return SystemLanguage.Italian;
                case "spanish":
                    return SystemLanguage.Spanish;
                case "japanese":
                    return SystemLanguage.Japanese;
                case "brazilian":
                    return SystemLanguage.Portuguese;
                case "russian":
                    return SystemLanguage.Russian;
                case "polish":
                    return SystemLanguage.Polish;
                case "koreana":
                    return SystemLanguage.Korean;
                case "schinese":
                    return SystemLanguage.ChineseSimplified;
                case "tchinese":
                    return SystemLanguage.ChineseTraditional;
                default:
                    return SystemLanguage.English;
            }
        }

        #region IAchievementHandler

        public void ResetAchievement(Achievement achievement)
        {
            SteamUserStats.ClearAchievement(achievement.GetIdentifier());
            if (achievement.GetAttributeIdentifier() != string.Empty)
            {
                SteamUserStats.SetStat(achievement.GetAttributeIdentifier(), 0);
            }
            achievement.SetUnlocked(false);
            SteamUserStats.StoreStats();
        }

        public bool CheckAchievementState(Achievement achievement)
        {
            bool unlocked;
            // The out flag is Steam's current unlocked state, not the local object's.
            SteamUserStats.GetAchievement(achievement.GetIdentifier(), out unlocked);
            return unlocked;
        }

        public void UnlockAchievement(Achievement achievement)
        {
            achievement.SetUnlocked(true);
            SteamUserStats.SetAchievement(achievement.GetIdentifier());
            SteamUserStats.StoreStats();
        }

        public void ProgressAchievement(Achievement achievement)
        {
            // The value Progress returns is written as the stat. When progress equals the required
            // count exactly, UnlockAchievement stores, and the StoreStats below runs in either
            // case.
            SteamUserStats.SetStat(achievement.GetAttributeIdentifier(), achievement.Progress());
            if (achievement.GetCurrentProgress() == achievement.GetRequiredProgress())
            {
                UnlockAchievement(achievement);
            }
            SteamUserStats.StoreStats();
        }

        public int GetAchievementProgress(Achievement achievement)
        {
            float progress;
            SteamUserStats.GetStat(achievement.GetAttributeIdentifier(), out progress);
            // Reads the stat with the float overload and casts it, which truncates toward zero;
            // for example 2.9 gives 2.
            return (int)progress;
        }

        #endregion

        public void BlowUpBarrel(FireInTheHoleProgress barrel)
        {
            // Sets the barrel stat to 1 and stores immediately.
            SteamUserStats.SetStat(barrel.attributeIdentifier, 1);
            SteamUserStats.StoreStats();
        }

        public int GetStat(string statId)
        {
            int value = 0;
            // Uses the int overload, so the stat is returned without conversion.
            SteamUserStats.GetStat(statId, out value);
            return value;
        }
    }
}
