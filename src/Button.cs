/*
 * Base for physical buttons that react to objects in the actors layers touching them. Unity
 * collision and trigger callbacks pass through filters (skipping trigger colliders, the
 * checkColliders and checkTriggers switches, enabled state and the layer mask) before the abstract
 * EnterAction and ExitAction run. activeObject and lastCollision or lastCollider are set first, so
 * subclasses can read what touched them. Subclasses use isActive and CheckPressureDirection to
 * decide whether horizontal input pushes the button.
 */
using UnityEngine;
using Alvitec.Toolset;

namespace Alvitec.FarLoneSails {

    public abstract class Button : MonoBehaviour, IButton {
        [Header("Settings")]
        public LayerMask actors;
        public TriggerPosition direction;

        public bool checkColliders = true;
        public bool checkTriggers;
        public bool ignoreEnteringTriggers = true;
        public bool debug;

        protected bool isActive;
        protected Collision lastCollision;
        protected Collider lastCollider;
        protected GameObject activeObject;

        /// <summary>
        /// Returns <see langword="true"/> if the button is active.
        /// </summary>
        /// <returns></returns>
        public bool IsActive() => isActive;

        /// <summary>
        /// Activate button with a boolean.
        /// </summary>
        /// <param name="state"></param>
        public void SetActive(bool state) => isActive = state;

        /// <summary>
        /// Base push method for the inherited buttons.
        /// </summary>
        public abstract void EnterAction();

        /// <summary>
        /// Base exit method for the inherited buttons.
        /// </summary>
        public abstract void ExitAction();

        /// <summary>
        /// Base stay method for the inherited buttons for stay calculations.
        /// </summary>
        public abstract void StayAction();

        /// <summary>
        /// Check which pressure direction we can input the
        /// button with.
        /// </summary>
        /// <param name="hit"></param>
        /// <returns></returns>
        protected bool CheckPressureDirection(float hit) {
            // Left accepts only positive input and Right only negative; zero or any other
            // direction returns false, so Left with -0.3 fails.
            if (direction == TriggerPosition.Left && hit > 0) {
                return true;
            }

            if (direction == TriggerPosition.Right && hit < 0) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// checker selects the path: checkColliders for collision callbacks and checkTriggers for
        /// trigger callbacks, so either path can be switched off on its own.
        /// </summary>
        private void OnEnter(bool checker, GameObject other, Collision collision = null) {
            if (enabled && checker && LayerTool.IsInLayer(actors, other.layer)) {
                if (collision != null) lastCollision = collision;
                if (debug) Debug.Log("OnEnter:" + other.name);
                activeObject = other;
                EnterAction();
            }
        }

        private void OnExit(bool checker, GameObject other, Collision collision = null) {
            if (enabled && checker && LayerTool.IsInLayer(actors, other.layer)) {
                if (collision != null) lastCollision = collision;
                if (debug) Debug.Log("OnExit:" + other.name);
                // ExitAction runs before activeObject is cleared, so overrides can still inspect
                // the leaving object.
                ExitAction();
                activeObject = null;
            }
        }

        #region Triggers

        private void OnCollisionEnter(Collision collision) {
            // With ignoreEnteringTriggers, a touching collider that is itself a trigger is skipped
            // for both enter and exit, which keeps enter and exit paired.
            if (ignoreEnteringTriggers && collision.collider.isTrigger) {
                return;
            }

            OnEnter(checkColliders, collision.gameObject, collision);
        }

        private void OnCollisionExit(Collision collision) {
            if (ignoreEnteringTriggers && collision.collider.isTrigger) {
                return;
            }

            OnExit(checkColliders, collision.gameObject, collision);
        }

        private void OnTriggerEnter(Collider collider) {
            if (ignoreEnteringTriggers && collider.isTrigger) {
                return;
            }
            
            // Stored before OnEnter so EnterAction can read the trigger collider; it is set even
            // when the layer or checkTriggers filter then rejects the object.
            lastCollider = collider;
            OnEnter(checkTriggers, collider.gameObject);
        }

        private void OnTriggerExit(Collider collider) {
            if (ignoreEnteringTriggers && collider.isTrigger) {
                return;
            }
            
            lastCollider = null;
            OnExit(checkTriggers, collider.gameObject);
        }

        #endregion
    }
}
