/*
 * Vehicle module that only exposes the world position of its respawn point transform; its
 * activation hooks do nothing.
 */
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    public sealed class VehicleCabin : VehicleModule
    {
        [Header("References")]
        [SerializeField] private Transform respawnPoint;

        public Vector3 GetRespawnPoint()
        {
            return respawnPoint.position;
        }

        private void Start()
        {
        }


        public override void OnActivate()
        {
        }

        public override void OnDeactivate()
        {
        }
    }
}
