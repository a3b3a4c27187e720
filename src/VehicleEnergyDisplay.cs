/*
 * Energy display for the vehicle motor: it reads motor energy for the base display and starts the
 * base update loop once the vehicle is ready. It also emits a waste particle whose lifetime
 * follows the current energy.
 */
using Alvitec.Toolset;
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    public sealed class VehicleEnergyDisplay : EnergyDisplay
    {
        protected override void OnEnable()
        {
            intervalYield = new WaitForSeconds(updateInterval);
            noEnergyTimeYield = new WaitForSeconds(noEnergyLightTime);

            API.Vehicle.onVehicleReady += () =>
            {
                StartCoroutine(UpdateDisplay());
            };

            API.Vehicle.modules.motor.AddOnIndicateNoEnergyListener(NoEnergyLight);
        }

        public void OnEnergyWaste()
        {
            float energy = API.Vehicle.modules.motor.GetEnergy().GetValue();

            // Energy mapped through lifeTimeMapping, with the clamp flag set, becomes the start
            // lifetime of the single particle emitted per call.
            float lifeTime = Converter.Remap(energy, 
                lifeTimeMapping, true);

            emitParams.startLifetime = lifeTime;      
            energyWasteParticle.Emit(emitParams, 1);
        }

        protected override float GetEnergy()
        {
            return API.Vehicle.modules.motor.GetEnergy().GetValue();
        }
    }
}
