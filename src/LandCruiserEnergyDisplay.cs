/*
 * Feeds the energy gauge from a simulated value. Added energy is queued as a boost that flows in
 * at four times the drain rate, and while draining is switched on the value drops at the plain
 * drain rate each physics step until it is no longer above zero.
 */
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    public class LandCruiserEnergyDisplay : EnergyDisplay
    {
        #region Variables
        [Header("Fake Energy Settings")]
        [SerializeField] private float fakeEnergy = 20f;
        [SerializeField] private float fakeEnergyDrain = 2f;

        private float remainingBoost;
        private bool isDraining = false;
        #endregion

        #region Energy Management
        protected override float GetEnergy()
        {
            return this.fakeEnergy;
        }

        private void FixedUpdate()
        {
            if (remainingBoost > 0)
            {
                // Inside FixedUpdate, Time.deltaTime equals the fixed step; with drain 2 and a
                // 0.02 s step, 0.16 flows in per step, so a boost of 10 takes about 63 steps.
                this.fakeEnergy += this.fakeEnergyDrain * Time.deltaTime * 4;
                this.remainingBoost -= this.fakeEnergyDrain * Time.deltaTime * 4;
            }

            if (this.fakeEnergy > 0 && isDraining)
            {
                this.fakeEnergy -= this.fakeEnergyDrain * Time.deltaTime;
            }
        }

        public void AddEnergy(float energyBoost)
        {
            this.remainingBoost += energyBoost;
        }

        public void StartDrain()
        {
            this.isDraining = true;
        }

        public void StopDrain()
        {
            this.isDraining = false;
        }

        public void SetFakeEnergyDrain(float value)
        {
            this.fakeEnergyDrain = value;
        }
        #endregion
    }
}
