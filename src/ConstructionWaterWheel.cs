/*
 * Spins a wheel from repeated water hits. Each hit raises externalForce: the first hit after a
 * rest adds initialRotationBoost and starts the sound, and later hits add 1 while the force is
 * below 100. FixedUpdate decays the force once no hit has come for decelerationStart seconds,
 * turns the transform by the force, feeds the RPM parameter and fires a one-time event when the
 * total turn reaches targetRotation. A separate coroutine fires onDropUpdate every dropFrequency
 * seconds and reopens a window in which one OnDropHit can fire. That window stays open only until
 * the first water hit.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Alvitec.FarLoneSails
{
    public class ConstructionWaterWheel : MonoBehaviour
    {
        [Header("Wheel Behaviour")]
        [SerializeField] private float rotationSpeedMultyplier = 1f;
        [SerializeField] private float targetRotation = 90f;
        [SerializeField] private float decelerationStart = 1f;
        [SerializeField] private float initialRotationBoost = 20f;
        [SerializeField] private float dropFrequency = 5f;

        [Header("Sound References")]
        [SerializeField] private FmodEvent soundEvent;
        [SerializeField] private FmodEventParameter parameterRPM;
        
        [Header("Events")]
        [SerializeField] private UnityEvent onFirstHit;
        [SerializeField][FormerlySerializedAs("OnReachTargetRotation")] private UnityEvent onReachTargetRotation;
        [SerializeField] private UnityEvent onDropUpdate;
        [SerializeField] private UnityEvent onDropHit;
        
        /// <summary>
        /// Guards onReachTargetRotation so that it fires at most once.
        /// </summary>
        private bool notTriggerYet = true;
        
        /// <summary>
        /// The current rotation speed of the wheel.
        /// </summary>
        private float externalForce;
        
        /// <summary>
        /// The last time the wheel was hit.
        /// </summary>
        private float lastHit;
        
        /// <summary>
        /// The total rotation delta (in deg).
        /// </summary>
        private float rotationDelta;
        
        /// <summary>
        /// The current rotation delta (in deg).
        /// </summary>
        private float currentRotationDelta;
        
        private bool firstHitDone;
        private bool dropHitDone;

        /// <summary>
        /// This field has the same name as the inherited Component.transform, so inside this class
        /// "transform" means this cached field, which Awake fills in.
        /// </summary>
        private Transform transform;

        private void Awake()
        {
            transform = GetComponent<Transform>();
            StartCoroutine(DropUpdate());
        }

        private IEnumerator DropUpdate()
        {
            // A single WaitForSeconds is made and reused on every loop, so dropFrequency is read
            // only once, when Awake runs.
            YieldInstruction yieldLoop = new WaitForSeconds(dropFrequency);

            while (enabled)
            {
                // The flag is cleared before each wait, so each interval allows at most one
                // onDropHit.
                dropHitDone = false;
                yield return yieldLoop;
                onDropUpdate.Invoke();
            }
        }

        public void OnDropHit()
        {
            // After the first water hit, drop hits are ignored for good.
            if (firstHitDone || dropHitDone) return;
            
            onDropHit.Invoke();
            dropHitDone = true;
        }

        public void OnWaterHitInDirection()
        {
            if (!firstHitDone)
            {
                firstHitDone = true;
                onFirstHit.Invoke();
            }

            // lastHit is 0 at startup and again after every decay step, so a hit that comes after
            // any deceleration re-applies the boost and calls Play on the sound again.
            if (lastHit == 0f)
            {
                externalForce += initialRotationBoost;
                soundEvent.Play();
            }

            lastHit = Time.time;

            // The cap limits only the +1 step. The boost can still push past 100, for example 90 +
            // 20 = 110.
            if (externalForce < 100f)
            {
                externalForce += 1f;
            }
        }

        private void FixedUpdate()
        {
            // Once lastHit has been reset to 0, the condition stays true, so the force falls by
            // 0.5 on every fixed step until the next hit. A force of 20 at 0.02 s per step runs
            // out in 40 steps, or 0.8 s.
            if (Time.time >= lastHit + decelerationStart)
            {
                if (externalForce > 0f)
                {
                    externalForce -= 0.5f;
                    lastHit = 0f;
                }
                else if (soundEvent.IsPlaying())
                {
                    soundEvent.Stop(0.25f);
                }
            }

            if (externalForce <= 0f) return;

            // The rotation is negative, so the wheel turns in negative z. In FixedUpdate,
            // Time.deltaTime is the fixed step, so a force of 20 with a multiplier of 1 turns the
            // wheel -0.4° per step.
            currentRotationDelta = -externalForce * rotationSpeedMultyplier * Time.deltaTime;
            rotationDelta += currentRotationDelta;
            transform.Rotate(0f, 0f, currentRotationDelta);

            // A force of 100 maps to 1. A force above the cap gives values above 1.
            parameterRPM.SetAndUpdateParameter(externalForce / 100f);

            // The total is negative, so its absolute value is compared. The event fires on the
            // first step at or beyond the target and then never again.
            if (!(Mathf.Abs(rotationDelta) >= targetRotation) || !notTriggerYet) return;
            
            onReachTargetRotation.Invoke();
            notTriggerYet = false;
        }
    }
}
