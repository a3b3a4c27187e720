/*
 * Bridges the sail's bypass force to inspector events. SetByPass routes Move's force away from the
 * motor, and the listener methods subscribe OnSailByPass, which scales each force by
 * floatMultiplier and vectorMultiplier. Each UnityEvent is invoked only when it has persistent,
 * inspector-assigned listeners, so listeners added only with AddListener are never reached.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Alvitec.FarLoneSails
{
    public sealed class VehicleSailEvents : MonoBehaviour
    {

        [SerializeField]
        private Toolset.UnityEventFloat byPassForceFloat;
        [SerializeField]
        private Toolset.UnityEventVector3 byPassForceVector;
        [SerializeField]
        private float floatMultiplier;
        [SerializeField]
        private Vector3 vectorMultiplier;

        public void SetByPass(bool state)
        {
            API.Vehicle.modules.sail.SetByPassSail(state);
        }

        public void AddByPassListener()
        {
            API.Vehicle.modules.sail.AddVehicleSailByPassListener(OnSailByPass);
        }
        public void RemoveByPassListener()
        {
            API.Vehicle.modules.sail.RemoveVehicleSailByPassListener(OnSailByPass);
        }

        private void OnSailByPass(float force)
        {
            if(byPassForceFloat.GetPersistentEventCount() > 0)
            {
                byPassForceFloat.Invoke(force * floatMultiplier);
            }
            if (byPassForceVector.GetPersistentEventCount() > 0)
            {
                byPassForceVector.Invoke(force * vectorMultiplier);
            }
        }
    }
}
