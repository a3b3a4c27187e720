/*
 * Per-surface driving settings: a speed factor, a wheel rotation factor, whether external forces
 * are scaled, and optional trail objects. VehicleGroundSurface carries one such setting on a game
 * object. When destroyed, it removes its trails and resets the surface setting of all three motor
 * wheels.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Alvitec.FarLoneSails
{
    [Serializable]
    public sealed class GroundSurfaceSettings
    {
        [SerializeField] 
        private GroundTypeVehicle groundType;
        [SerializeField] 
        [FormerlySerializedAs("stiffness")] 
        private float speed;
        [SerializeField] 
        private float wheelRotation;
        [SerializeField] 
        private bool affectExternalModuleForce;
        [SerializeField]
        private VehicleGroundSurfaceTrails trails;

        public GroundSurfaceSettings(float stiffness, float wheelRotation, bool affectExternalModuleForce)
        {
            speed = stiffness;
            this.wheelRotation = wheelRotation;
            this.affectExternalModuleForce = affectExternalModuleForce;
        }


        /// <summary>
        /// External forces use the surface speed only when affectExternalModuleForce is set, and
        /// otherwise get 1. For example, speed 0.4 with the flag off gives 1 for external force and
        /// 0.4 otherwise.
        /// </summary>
        public float GetSpeed(bool externalForce)
        {
            if (externalForce && !affectExternalModuleForce)
            {
                return 1;
            }

            return speed;
        }

        public GroundTypeVehicle GetGroundType()
        {
            return groundType;
        }

        public float GetWheelRotation()
        {
            return wheelRotation;
        }

        public VehicleGroundSurfaceTrails GetTrails()
        {
            return trails;
        }
    }

    public sealed class VehicleGroundSurface : MonoBehaviour
    {
        [FormerlySerializedAs("settings")]
        [SerializeField] private GroundSurfaceSettings setting = new GroundSurfaceSettings(1f, 1f, false);

        public GroundSurfaceSettings GetSetting()
        {
            return setting;
        }

        public void OnDestroy()
        {
            if (setting.GetTrails() != null)
            {
                Destroy(setting.GetTrails().gameObject);
            }


            // Any exception from the resets is swallowed, so destroying a surface does not fail
            // when the vehicle or its wheels cannot be reached.
            try
            {
                API.Vehicle.modules.motor.GetWheels().GetFrontLeft().ResetSurfaceSetting();
                API.Vehicle.modules.motor.GetWheels().GetFrontRight().ResetSurfaceSetting();
                API.Vehicle.modules.motor.GetWheels().GetBack().ResetSurfaceSetting();
            }
            catch
            {
            }
        }
    }
}
