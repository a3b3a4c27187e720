using UnityEngine;

namespace Alvitec.FarLoneSails {
    /// <summary>
    /// Base class of all kind of animation speed sources.
    /// </summary>
    [System.Serializable]
    public abstract class AnimationSpeedSource : MonoBehaviour {
        /// <summary>
        /// When false, Activate only stores the animation: nothing subscribes and IsActive stays
        /// false.
        /// </summary>
        [SerializeField] private bool triggerBySource;
        protected AnimationEaseInOut baseAnimation;
        private bool isActive;
        
        /// <summary>
        /// Method to activate the source.
        /// </summary>
        protected abstract void OnActivate();
        /// <summary>
        /// Method to deactivate the source.
        /// </summary>
        protected abstract void OnDeactivate();
        /// <summary>
        /// Method to calculate the speed based on the source value.
        /// </summary>
        /// <param name="baseSpeed"></param>
        /// <returns></returns>
        public abstract float GetSpeed(float baseSpeed);

        /// <summary>
        /// Method to activate the source. Also sets the baseAnimation.
        /// </summary>
        /// <param name="animation"></param>
        public void Activate(AnimationEaseInOut animation) {
            // The animation is stored even when the source does not trigger itself, because
            // GetSpeed in subclasses reads it.
            baseAnimation = animation;

            if (!triggerBySource) return;
            OnActivate();
            // Set after OnActivate, so an exception there leaves the source inactive.
            isActive = true;
        }

        /// <summary>
        /// Method to deactivate the source.
        /// </summary>
        public void Deactivate() {
            // Cleared before the triggerBySource check, so IsActive is false after any Deactivate.
            isActive = false;
            if (!triggerBySource) return;
            OnDeactivate();
        }

        /// <summary>
        /// Method to get the current source activity.
        /// </summary>
        /// <returns></returns>
        public bool IsActive() {
            return isActive;
        }
        
        /// <summary>
        /// Check if we need to trigger activation.
        /// </summary>
        /// <returns></returns>
        public bool IsTriggerBySource() {
            return triggerBySource;
        }
    }
}
