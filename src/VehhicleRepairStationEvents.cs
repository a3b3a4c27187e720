/*
 * Serializable holder of nine UnityEvent fields, each initialized to null in code, grouped into
 * damage count, take and release, repair start and stop, energy restored or empty, and no energy.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Alvitec.FarLoneSails
{
    [System.Serializable]
    public sealed class VehhicleRepairStationEvents
    {
        public UnityEvent onMin1Damaged = null;
        public UnityEvent onNoDamagedLeft = null;

        public UnityEvent onTake = null;
        public UnityEvent onRelease = null;

        public UnityEvent onStartRepair = null;
        public UnityEvent onStopRepair = null;
        public UnityEvent onEnergyRestored = null;
        public UnityEvent onEnergyEmpty = null;

        public UnityEvent onNoEnergy = null;
    }
}
