using UnityEngine;
using UnityEngine.Events;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// An item that blows up when it burns in the oven; it counts for the "Fire in the hole" achievement.
    /// </summary>
    [RequireComponent(typeof(Item))]
    public sealed class ItemExplosiveBarrel : MonoBehaviour
    {
        [SerializeField] private FireInTheHoleProgress achievementProgress = new FireInTheHoleProgress();

        [Header("Events")]
        [SerializeField] private UnityEvent onBlowUp;

        private bool blownUp;

        /// <summary>
        /// Blows the barrel up once.
        /// </summary>
        public void BlowUp()
        {
            if (blownUp)
            {
                return;
            }

            blownUp = true;
            IAchievementHandler handler = API.Logic.GetPlatformHandler() as IAchievementHandler;
            if (handler != null)
            {
                handler.BlowUpBarrel(achievementProgress);
            }
            onBlowUp.Invoke();
        }
    }
}
