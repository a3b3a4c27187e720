/*
 * Drives the motor's FMOD events and parameters from vehicle state. Start subscribes to the engine
 * button's force and stop events and to front-cover changes, then builds the wait objects the
 * coroutines share. A motor-force event starts a loop that pushes damage state and a speed-based
 * tempo into FMOD every 0.333 s until the motor stops. Energy loss, energy return, stalling and
 * steam boosts come in through public methods that flip parameters, while engineIsWorking and
 * hasEnergy carry state between handlers and decide whether startup and stop sounds play.
 */
using System;
using System.Collections;
using UnityEngine;
using Alvitec.Toolset;
using Alvitec;

namespace Alvitec.FarLoneSails
{
    [Serializable]
    public sealed class VehicleMotorSound : MonoBehaviour
    {
        [SerializeField] private FmodEvent motorMain;
        [SerializeField] private FmodEventParameter parMotorTempo;
        [SerializeField] private FmodEventParameter parMotorOff;
        [SerializeField] private FmodEventParameter parMotorDamaged;
        [SerializeField] private FmodEventParameter parInside;
        [SerializeField] private FmodEventParameter parStartupBoost;
        [SerializeField] private FmodEventParameter parSteamBoost;
        [SerializeField] private FmodEventParameter parStalled;
        [SerializeField] private FmodEvent motorSteamBoost;
        [SerializeField] private FmodEventParameter parSteamBoostIntensity;
        [SerializeField] private FmodEvent motorStartup;
        [SerializeField] private FmodEventParameter parHasEnergy;
        [SerializeField] private FmodEvent motorStop;

        private Coroutine onMotorForceRoutine;
        private Coroutine onMotorNoEnergyRoutine;
        private Coroutine onMotorReduceVolumeRoutine;
        private Coroutine onSteamBoostRoutine;
        private YieldInstruction updateSoundYield;
        private YieldInstruction noEnergyYield;
        private YieldInstruction lowerMotorVolumeYield = new WaitForSeconds(4f);
        private YieldInstruction steamBoostDurationYield = new WaitForSeconds(4f);
        private bool engineIsWorking;
        private bool hasEnergy = true;

        private void Start()
        {
            Init();
            updateSoundYield = new WaitForSeconds(0.333f);
            noEnergyYield = new WaitForSeconds(0.5f);
        }

        private void Init()
        {
            API.Vehicle.modules.motor.GetButtonEngine().AddOnMotorForceListener(OnMotorForce);
            API.Vehicle.modules.motor.GetButtonEngine().AddOnMotorForceStopListener(OnMotorStop);

            API.Vehicle.onVehicleSetFrontCover += this.OnFrontCover;
        }

        private void OnFrontCover(bool state)
        {
            if(state)
            {
                this.parInside.SetAndUpdateParameter(0f);
            }
            else
            {
                this.parInside.SetAndUpdateParameter(1f);
            }
        }

        private void OnMotorForce()
        {
            // Stopping the previous loop first keeps a single update loop running across repeated
            // motor-force events.
            if (this.onMotorForceRoutine != null)
            {
                StopCoroutine(this.onMotorForceRoutine);
            }

            this.onMotorForceRoutine = StartCoroutine(this.IOnMotorForce());
        }

        private IEnumerator IOnSteamBoost()
        {
            this.parSteamBoost.SetAndUpdateParameter(1);
            yield return this.steamBoostDurationYield;
            this.parSteamBoost.SetAndUpdateParameter(0);
            this.onSteamBoostRoutine = null;
        }

        private IEnumerator IOnReduceMotorVolume()
        {
            yield return this.lowerMotorVolumeYield;
            this.parStartupBoost.SetAndUpdateParameter(0);
            this.onMotorReduceVolumeRoutine = null;
        }

        private IEnumerator IOnMotorForce()
        {
            this.parMotorOff.SetAndUpdateParameter(0);

            // The startup sound plays on each force event while the engine is not marked working.
            // The engine only becomes working, and the startup boost only gets scheduled to drop
            // after 4 s, when energy is present.
            if(this.engineIsWorking == false)
            {
                this.motorStartup.Play();

                if(this.hasEnergy)
                {
                    this.engineIsWorking = true;
                    this.onMotorReduceVolumeRoutine = StartCoroutine(this.IOnReduceMotorVolume());
                }
            }

            if(this.motorMain.IsPlaying() == false && hasEnergy)
            {
                this.motorMain.Play();
            }

            // Runs until the component is disabled or OnMotorStop stops this coroutine.
            while(this.enabled)
            {
                if(API.Vehicle.modules.motor.GetHealth().GetState() != VehicleModuleHealth.State.Working)
                {
                    this.parMotorDamaged.SetAndUpdateParameter(1f);
                }
                else
                {
                    this.parMotorDamaged.SetAndUpdateParameter(0f);
                }

                // Tempo is motor speed over 100, e.g. speed 50 gives 0.5. When the front-left
                // wheel's surface reports a wheel rotation other than 1, the wheel's rotation on a
                // 0..30 scale is used instead.
                float convertSpeed = API.Vehicle.modules.motor.GetSpeed() / 100f;

                if(API.Vehicle.modules.motor.GetWheels().GetFrontLeft().GetSurfaceSettings().GetWheelRotation() != 1)
                {
                    convertSpeed = Converter.Remap(API.Vehicle.modules.motor.GetWheels().GetFrontLeft().GetWheelRot(), 0, 30, 0, 1);
                }

                this.parMotorTempo.SetAndUpdateParameter(convertSpeed);
                // This overwrites the intensity OnSteamBoost sets, within at most one 0.333 s
                // tick.
                this.parSteamBoostIntensity.SetAndUpdateParameter(convertSpeed);

                yield return this.updateSoundYield;
            }
        }

        public void OnMotorStop()
        {
            if(this.onMotorForceRoutine != null)
            {
                StopCoroutine(this.onMotorForceRoutine);
                this.onMotorForceRoutine = null;
            }

            if(this.onMotorReduceVolumeRoutine != null)
            {
                StopCoroutine(this.onMotorReduceVolumeRoutine);
            }

            this.parMotorOff.SetAndUpdateParameter(1);

            // The startup boost is raised again only with energy, so the next start sounds boosted
            // until IOnReduceMotorVolume lowers it.
            if(this.hasEnergy)
            {
                this.parStartupBoost.SetAndUpdateParameter(1);
            }

            // The stop sound plays only after a start that had energy, since a start without
            // energy leaves engineIsWorking false.
            if(this.engineIsWorking)
            {
                this.motorStop.Play();
            }

            this.engineIsWorking = false;
        }

        public void OnMotorNoEnergy()
        {
            // Only one no-energy sequence runs at a time. StartCoroutine runs IOnMotorNoEnergy up
            // to its first yield right away, so its OnMotorForce call happens before hasEnergy is
            // cleared below.
            if(this.onMotorNoEnergyRoutine == null)
            {
                this.onMotorNoEnergyRoutine = StartCoroutine(this.IOnMotorNoEnergy());
            }

            this.hasEnergy = false;
            this.parHasEnergy.SetAndUpdateParameter(0);
        }

        public void OnMotorEnergyAgain()
        {
            this.hasEnergy = true;
            this.parHasEnergy.SetAndUpdateParameter(1);
            this.parStartupBoost.SetAndUpdateParameter(1);
        }

        public void OnStalled()
        {
            this.parStalled.SetAndUpdateParameter(1);
        }

        public void OnSteamBoost(float normalizedIntensity)
        {
            // Repeated boosts within the 4 s window replay the sound and update intensity, but
            // they do not extend how long the boost parameter stays at 1.
            if(this.onSteamBoostRoutine == null)
            {
                this.onSteamBoostRoutine = StartCoroutine(this.IOnSteamBoost());
            }

            this.motorSteamBoost.Play();
            this.parSteamBoostIntensity.SetAndUpdateParameter(normalizedIntensity);
        }

        private IEnumerator IOnMotorNoEnergy()
        {
            this.OnMotorForce();

            yield return this.noEnergyYield;

            // After 0.5 s the motor is stopped only if energy has not come back in the meantime
            // through OnMotorEnergyAgain.
            if(this.hasEnergy == false)
            {
                this.OnMotorStop();
            }

            this.onMotorNoEnergyRoutine = null;
        }
    }
}
