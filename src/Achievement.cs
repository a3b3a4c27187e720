using UnityEngine;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// An achievement: its platform identifier and, for a progress achievement,
    /// the stat it counts in and the progress it needs (0 for a plain one).
    /// </summary>
    [System.Serializable]
    public sealed class Achievement
    {
        [SerializeField]
        private string identifier = "";
        [SerializeField]
        private string attributeIdentifier = "";
        [SerializeField]
        private int requiredProgress = 0;

        private int currentProgress = 0;
        private bool unlocked = false;

        public Achievement(string identifier, string attributeIdentifier = "", int requiredProgress = 0)
        {
            this.identifier = identifier;
            this.attributeIdentifier = attributeIdentifier;
            this.requiredProgress = requiredProgress;
        }

        public string GetIdentifier()
        {
            return identifier;
        }

        public string GetAttributeIdentifier()
        {
            return attributeIdentifier;
        }

        public bool IsProgressAchievement()
        {
            return requiredProgress > 0;
        }

        public void SetUnlocked(bool state)
        {
            unlocked = state;
            if (!state)
            {
                currentProgress = 0;
            }
        }

        public bool GetUnlocked()
        {
            return unlocked;
        }

        /// <summary>
        /// Counts one step (up to the required progress) and returns the new progress.
        /// </summary>
        public int Progress()
        {
            currentProgress = Mathf.Min(currentProgress + 1, requiredProgress);
            return currentProgress;
        }

        public int GetCurrentProgress()
        {
            return currentProgress;
        }

        /// <summary>
        /// Takes the progress stored by the platform.
        /// </summary>
        public void SetCurrentProgress(int progress)
        {
            currentProgress = Mathf.Clamp(progress, 0, requiredProgress);
        }

        public int GetRequiredProgress()
        {
            return requiredProgress;
        }
    }
}
