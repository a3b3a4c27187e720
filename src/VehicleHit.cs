/*
 * Describes how the vehicle reacts to a hit within a speed band. A Setting holds the speed range,
 * brake force and time, rumple force, camera shake and module damages, and it can be defined
 * inline or taken from a shared preset asset. VehicleHitState adds UnityEvents that fire on the
 * hit and an optional event fired after a delay.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Alvitec.FarLoneSails
{
    [System.Serializable]
    public sealed class VehicleHitState
    {
        [System.Serializable]
        public class Setting
        {
            [SerializeField] private Vector2 speedRange = default;
            /// <summary>
            /// Range attributes only limit values entered in the inspector.
            /// </summary>
            [Range(0 , 35000)]
            [SerializeField] private float brakeForce = default;
            [Range(0, 10)]
            [SerializeField] private float brakeTime = 1; //Default constant is 1f, so by default nothing should change.
            [Range(0 , 100)]
            [SerializeField] private float rumpleForce = default;
            [SerializeField] private CameraShakeSettings cameraShake = default;
            [SerializeField] private VehicleModuleDamage[] damages = default;

            public Vector2 GetSpeedRange()
            {
                return this.speedRange;
            }

            public float GetBrakeForce()
            {
                return this.brakeForce;
            }

            public float GetBrakeTime()
            {
                return this.brakeTime;
            }

            public float GetRumpleForce()
            {
                return this.rumpleForce;
            }

            public CameraShakeSettings GetCameraShake()
            {
                return this.cameraShake;
            }

            public VehicleModuleDamage[] GetDamages()
            {
                return this.damages;
            }

            /// <summary>
            /// Call to apply all module damages.
            /// </summary>
            public void ApplyDamages()
            {
                // Applies each module damage in array order.
                for (int i = 0; i < damages.Length; i++)
                {
                    this.damages[i].ApplyDamage();
                }
            }

            /// <summary>
            /// Minimum value of the speed range.
            /// </summary>
            /// <returns></returns>
            public float Min()
            {
                return speedRange.x;
            }

            /// <summary>
            /// Maximum value of the speed range.
            /// </summary>
            /// <returns></returns>
            public float Max()
            {
                return speedRange.y;
            }
        }

        [SerializeField] private VehicleHitStatePreset preset = null;
        [SerializeField] private Setting setting = default;
        [SerializeField] private UnityEvent events = default;
        [SerializeField] private float afterHitDelay = default;
        [SerializeField] private UnityEvent afterHitEvent = default;

        public Setting GetSetting()
        {
            // An assigned preset replaces the inline setting entirely, with no merging of values,
            // so several states can share one preset asset.
            if (preset != null)
            {
                return preset.GetSetting();
            }

            return this.setting;
        }

        public UnityEvent GetEvents()
        {
            return this.events;
        }

        public bool HasAfterHitEvent()
        {
            // Counts only listeners assigned in the inspector; listeners added at runtime with
            // AddListener are not counted.
            return afterHitEvent.GetPersistentEventCount() > 0;
        }

        /// <summary>
        /// A coroutine the caller must start; it waits afterHitDelay seconds, then invokes
        /// afterHitEvent.
        /// </summary>
        public System.Collections.IEnumerator InvokeAfterHitEvent()
        {
            yield return new WaitForSeconds(afterHitDelay);
            afterHitEvent.Invoke();
        }
    }

    /// <summary>
    /// A prefab implementation of VehicleHitState that you be passed as reference.
    /// </summary>
    public sealed class VehicleHitStatePreset : ScriptableObject
    {
        /// <summary>
        /// A single Setting stored in an asset and referenced through VehicleHitState.preset.
        /// </summary>
        [SerializeField] private VehicleHitState.Setting setting = default;

        public VehicleHitState.Setting GetSetting()
        {
            return this.setting;
        }
    }
}
