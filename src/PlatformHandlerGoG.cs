/*
 * Connects the game to GOG Galaxy and sends achievement and stat calls to its Stats interface.
 * Init activates and initialises the Galaxy manager and creates the listener with this handler. It
 * then starts a coroutine that signs in and polls until sign-in succeeds. The IAchievementHandler
 * methods that change state end with StoreStatsAndAchievements, either directly or through
 * UnlockAchievement.
 */
using System.Collections;
using UnityEngine;
using Galaxy.Api;

namespace Alvitec.FarLoneSails
{
    public class PlatformHandlerGoG : PlatformHandler, IAchievementHandler
    {
        [SerializeField]
        private GogGalaxyManager gogManager;

        public bool isSignedIn = false;
        public bool userDataLoaded = false;

        /// <summary>
        /// Poll counter for SignIn: 6 polls at 0.5 s each cap the wait at about 3 seconds.
        /// </summary>
        private int intervalCount = 0;
        private WaitForSeconds checkInterval = new WaitForSeconds(0.5f);

        private AchievementAndStatListenerGoG achievementAndStatListener;

        public override void Init()
        {
            gogManager.gameObject.SetActive(true);
            gogManager.Init();
            achievementAndStatListener = new AchievementAndStatListenerGoG(this);

            StartCoroutine(SignIn());
        }

        private IEnumerator SignIn()
        {
            // Sign-in is asynchronous, so the loop below checks SignedIn every half second until
            // it succeeds or 6 checks have passed.
            GalaxyInstance.User().SignIn();
            while (isSignedIn == false && intervalCount < 6)
            {
                yield return checkInterval;
                isSignedIn = GalaxyInstance.User().SignedIn();
                intervalCount++;
            }

            // On success, only the stats request is made here. This method calls TriggerOnInit
            // only when sign-in fails, passing false.
            if (isSignedIn)
            {
                GalaxyInstance.Stats().RequestUserStatsAndAchievements();
            }
            else
            {
                TriggerOnInit(this, false);
            }
        }

        #region IAchievementHandler

        public void ResetAchievement(Achievement achievement)
        {
            achievement.SetUnlocked(false);
            // The Galaxy flag is always cleared, but the progress stat is zeroed only when the
            // achievement has an attribute identifier. Everything is then stored.
            GalaxyInstance.Stats().ClearAchievement(achievement.GetIdentifier());
            if (achievement.GetAttributeIdentifier() != string.Empty)
            {
                GalaxyInstance.Stats().SetStatInt(achievement.GetAttributeIdentifier(), 0);
            }
            GalaxyInstance.Stats().StoreStatsAndAchievements();
        }

        public bool CheckAchievementState(Achievement achievement)
        {
            bool unlocked = false;
            uint date = 0;
            // GetAchievement fills the flag and the unlock time through ref arguments, and the
            // time is discarded.
            GalaxyInstance.Stats().GetAchievement(achievement.GetIdentifier(), ref unlocked, ref date);
            return unlocked;
        }

        public void UnlockAchievement(Achievement achievement)
        {
            GalaxyInstance.Stats().SetAchievement(achievement.GetIdentifier());
            achievement.SetUnlocked(true);
            GalaxyInstance.Stats().StoreStatsAndAchievements();
        }

        public void ProgressAchievement(Achievement achievement)
        {
            achievement.Progress();
            GalaxyInstance.Stats().SetStatInt
                (achievement.GetAttributeIdentifier(), achievement.GetCurrentProgress());
            // This is an exact match: with required progress 5, the fifth call unlocks, and
            // UnlockAchievement does the store. Otherwise the store happens here, so each branch
            // stores once.
            if (achievement.GetCurrentProgress() == achievement.GetRequiredProgress())
            {
                UnlockAchievement(achievement);
            }
            else
            {
                GalaxyInstance.Stats().StoreStatsAndAchievements();
            }
        }

        public int GetAchievementProgress(Achievement achievement)
        {
            return GalaxyInstance.Stats().GetStatInt(achievement.GetAttributeIdentifier());
        }

        #endregion

        public void BlowUpBarrel(FireInTheHoleProgress barrel)
        {
            // Sets the barrel stat to 1 and makes no store call.
            GalaxyInstance.Stats().SetStatInt(barrel.attributeIdentifier, 1);
        }

        public int GetStat(string statId)
        {
            return GalaxyInstance.Stats().GetStatInt(statId);
        }
    }
}
