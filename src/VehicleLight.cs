/*
 * Drives the vehicle's outside lights and a flicker effect from a three-way state, and separately
 * fades the inside lights on or off. Init applies the serialized state at start. Toggle flips
 * between On and Off and keeps the flicker effect in step. SetState writes the outside lights'
 * enabled flags but never moves the state out of Broken, so Toggle and Flicker then ignore that
 * light.
 */
using UnityEngine;
using UnityEngine.Events;
using Alvitec.Toolset;
using Alvitec.AnimationSystem;

namespace Alvitec.FarLoneSails
{
    public sealed class VehicleLight : VehicleModule
    {
        /// <summary>
        /// Curve and duration given to every inside light just before it is switched on, so all
        /// inside lights fade in the same way.
        /// </summary>
        [SerializeField]
        [CurveProperty]
        private AnimationCurve easeInCurve;

        [SerializeField]
        private float easeInTime;

        [Header("Outside Lights")]
        public Light[] lightsOutside;

        [Header("Inside Lights")]
        [SerializeField]
        private AnimationLight[] lightsInside;

        public AnimationLightFlicker flickering;

        public VehicleLightState state;

        private void Start()
        {
            Init();
        }

        public void Init()
        {
            // The flicker effect is switched inside the loop, once per outside light, so with an
            // empty lightsOutside array it is not touched at all.
            for (int i = 0; i < lightsOutside.Length; i++)
            {
                if (state == VehicleLightState.On)
                {
                    lightsOutside[i].enabled = true;
                    flickering.Activate();
                }
                else
                {
                    lightsOutside[i].enabled = false;
                    flickering.Deactivate();
                }
            }
        }

        public void SetInsideLights(bool state)
        {
            for (int i = 0; i < lightsInside.Length; i++)
            {
                if (state)
                {
                    lightsInside[i].SetBlinkEaseInCurve(easeInCurve);
                    lightsInside[i].SetBlinkSpeed(easeInTime);
                    lightsInside[i].SetOn();
                }
                else
                {
                    lightsInside[i].SetOff();
                }
            }
        }

        public void Toggle()
        {
            // A Broken light matches neither branch, so Toggle does nothing for it.
            if (state == VehicleLightState.On)
            {
                SetState(false);
                flickering.Deactivate();
                return;
            }
            if (state == VehicleLightState.Off)
            {
                SetState(true);
                flickering.Activate();
                // Turning on also plays one flicker right away, on top of activating the effect.
                flickering.FlickerOnce();
                return;
            }
        }

        public void SetState(bool state)
        {
            for (int i = 0; i < lightsOutside.Length; i++)
            {
                lightsOutside[i].enabled = state;
            }
            // The lights are already switched above, so a Broken light still shows the requested
            // on/off look while its state stays Broken.
            if (this.state != VehicleLightState.Broken)
            {
                this.state = state ? VehicleLightState.On : VehicleLightState.Off;
            }
        }

        public void Break()
        {
            state = VehicleLightState.Broken;
        }

        public override void OnActivate()
        {
        }

        public override void OnDeactivate()
        {
        }

        public void Flicker()
        {
            // Flickers only while On; Off and Broken lights stay as they are.
            if (state == VehicleLightState.On)
            {
                flickering.FlickerOnce();
            }
        }
    }
}
