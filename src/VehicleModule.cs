/*
 * Base for vehicle modules: each one owns a health and a fire component, initialises both in
 * Awake, and advances the fire against the health every physics step while the module is active.
 * Activation is the GameObject's own active flag, and SetActive pairs it with the subclass hooks
 * and the health bar.
 */
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// A base class for all vehicle modules.
    /// It's the base for all modules.
    /// </summary>
    [System.Serializable]
    public abstract class VehicleModule : MonoBehaviour
    {
        #region Variables
        [SerializeField] private bool deactivateOnStart = false;
        [SerializeField] private VehicleModuleHealth health = default;
        [SerializeField] private VehicleModuleFire fire = default;
        #endregion
        #region Virutal Functions
        public virtual void Awake()
        {
            this.health.Init();
            this.fire.Init();

            if (IsDeactivatedOnStart())
            {
                this.SetActive(false);
                return;
            }

            this.SetActive(true);
        }

        public virtual void FixedUpdate()
        {
            if (!IsActive())
            {
                return;
            }

            this.fire.Update(this.health, Time.fixedDeltaTime);
        }

        public abstract void OnActivate();

        public abstract void OnDeactivate();
        #endregion

        #region Public Functions
        private void OnValidate()
        {
            // Editor callback on inspector changes, forwarded so health and fire can check their
            // own values.
            health.OnValidate();
            fire.OnValidate();
        }

        public void SetActive(bool state)
        {
            // Returning early stops the hooks and SetBar from running when the state doesn't
            // change.
            if (state == IsActive())
            {
                return;
            }

            if (state)
            {
                // The object is activated before OnActivate and deactivated only after
                // OnDeactivate, so both hooks run while it is active.
                this.gameObject.SetActive(state);
                OnActivate();
            }
            else
            {
                OnDeactivate();
                this.gameObject.SetActive(state);
            }

            this.health.SetBar(state);
        }

        public bool IsActive()
        {
            return this.gameObject.activeSelf;
        }

        public bool IsDeactivatedOnStart()
        {
            return this.deactivateOnStart;
        }

        public VehicleModuleHealth GetHealth()
        {
            return this.health;
        }

        public VehicleModuleFire GetFire()
        {
            return this.fire;
        }
        #endregion
    }
}
