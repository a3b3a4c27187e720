namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// A platform's achievement and stat service (Steam, GOG, standalone).
    /// </summary>
    public interface IAchievementHandler
    {
        void ResetAchievement(Achievement achievement);
        bool CheckAchievementState(Achievement achievement);
        void UnlockAchievement(Achievement achievement);
        void ProgressAchievement(Achievement achievement);
        int GetAchievementProgress(Achievement achievement);
        void BlowUpBarrel(FireInTheHoleProgress barrel);
        int GetStat(string statId);
    }
}
