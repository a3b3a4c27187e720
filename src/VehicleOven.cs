/*
 * Runs a furnace lift. Items entering a trigger are collected, and StartOvenProcess runs one
 * coroutine at a time that raises the lift, hides the items, turns them into motor energy,
 * destroys them and lowers the lift again. Timing comes from one of three settings blocks chosen
 * by the module's health state. The first item with an enabled explosion blows up, sets the motor
 * on fire and pushes health to Defect, and the rest of that run uses the defect timings. Items are
 * marked used when a run starts, so the trigger callbacks stop adding or removing them while the
 * coroutine works on the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

using Alvitec.AnimationSystem;
using Alvitec.Toolset;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// Timing and motion values for one health state of the oven.
    /// </summary>
    [System.Serializable]
    public sealed class VehicleOvenSettings : ISerializationCallbackReceiver
    {
        [Header("Animation Timing")]
        public float timeBeforeAnimations = 0.5f;
        public float timeBetween1And2 = 0.5f;
        /// <summary>
        /// Built from the float fields after deserialization, so changing timeBeforeAnimations or
        /// timeBetween1And2 at runtime does not change these waits.
        /// </summary>
        public YieldInstruction yieldTimeBeforeAnimations;
        public YieldInstruction yieldTimeBetwenn1And2;

        [Header("Lift Timing")]
        public float liftUpTime = 1f;
        [CurveProperty]
        public AnimationCurve liftEaseIn = AnimationCurve.Linear(0f, 0f, 1f, 1f);

        public float liftDownTime = 1f;
        [CurveProperty]
        public AnimationCurve liftEaseOut = AnimationCurve.Linear(0f, 1f, 1f, 0f);

        /// <summary>
        /// Local position at the top of the lift; the bottom position is read from the lift in
        /// Start.
        /// </summary>
        public Vector3 endPos = new Vector3(0f, 6.06f, 0f);

        /// <summary>
        /// Seconds over which each burned item's energy value is fed to the motor.
        /// </summary>
        public float burnTime = 1f;

        public void OnAfterDeserialize()
        {
            yieldTimeBeforeAnimations = new WaitForSeconds(timeBeforeAnimations);
            yieldTimeBetwenn1And2 = new WaitForSeconds(timeBetween1And2);
        }
        public void OnBeforeSerialize() { }
    }

    public sealed class VehicleOven : VehicleModule, ITriggerProxyTarget
    {
        [Header("Settings")]
        [SerializeField]
        private VehicleOvenSettings settingWorking;
        [SerializeField]
        private VehicleOvenSettings settingDamaged;
        [SerializeField]
        private VehicleOvenSettings settingDefect;

        [Header("Lift Events")]
        [SerializeField]
        private UnityEvent onLiftMoveUp;
        [SerializeField]
        private UnityEvent onLiftUp;
        [SerializeField]
        private UnityEvent onLiftMoveDown;
        [SerializeField]
        private UnityEvent onLiftDown;
        [SerializeField]
        private UnityEvent onStartBurning;

        [Header("References")]
        [SerializeField]
        private Rigidbody lift;
        [SerializeField]
        private SensorCollision collisionCheck;
        [SerializeField]
        private AnimationFixedScaling animationIn;
        [SerializeField]
        private AnimationFixedScaling animationOut;
        [SerializeField]
        private AnimationFixedScaling animationInSecond;
        [SerializeField]
        private AnimationFixedScaling animationOutSecond;
        [SerializeField]
        private Transform liftHydra;
        [SerializeField]
        private Collider topBlockCollider;

        private Vector3 startPos;
        /// <summary>
        /// Shared by the trigger callbacks and the coroutine; each assignment overwrites the last.
        /// </summary>
        private Item item;
        private List<Item> inOvenObjects = new List<Item>();
        private Coroutine ovenProcessRoutine;

        /// <summary>
        /// Picked when a run starts and picked again after an explosion.
        /// </summary>
        private VehicleOvenSettings settings;
        /// <summary>
        /// Once set through SetBrokenAtEnd, StartOvenProcess starts no further runs.
        /// </summary>
        private bool brokenAtEnd = false;
        private ItemExplosiveBarrel barrel;

        private void Start()
        {
            startPos = lift.transform.localPosition;
        }

        public void StartOvenProcess()
        {
            if (brokenAtEnd)
            {
                return;
            }

            // The routine reference is cleared only at the very end of OvenProcess, so calls
            // during a run, descent included, are ignored.
            if (ovenProcessRoutine != null)
            {
                return;
            }

            if (ovenProcessRoutine == null)
            {
                CleanUpObjectList();
                ovenProcessRoutine = StartCoroutine(OvenProcess());
            }
        }

        /// <summary>
        /// Drops items that were picked up while lying in the trigger. i steps back after each
        /// removal so the item shifted into slot i is still checked: with [A taken, B], A is
        /// removed, i goes to -1 and then 0, and B is examined.
        /// </summary>
        private void CleanUpObjectList()
        {
            for (int i = 0; i < inOvenObjects.Count; i++)
            {
                if (inOvenObjects[i].IsTaken() == true)
                {
                    inOvenObjects.Remove(inOvenObjects[i]);
                    i--;
                }
            }
        }

        /// <summary>
        /// Defect and Broken share the defect settings; any other health state yields null.
        /// </summary>
        private VehicleOvenSettings GetCurrentSetting()
        {
            switch (GetHealth().GetState())
            {
                case VehicleModuleHealth.State.Working:
                    return settingWorking;
                case VehicleModuleHealth.State.Damaged:
                    return settingDamaged;
                case VehicleModuleHealth.State.Defect:
                case VehicleModuleHealth.State.Broken:
                    return settingDefect;
            }
            return null;
        }

        /// <summary>
        /// Returns the first non-null collected item whose fire component's explosion is enabled,
        /// or null.
        /// </summary>
        private Item HasExplosiveObjects()
        {
            for (int i = 0; i < inOvenObjects.Count; i++)
            {
                if (inOvenObjects[i] != null && inOvenObjects[i].GetFire().GetExplosion().enabled == true)
                {
                    return inOvenObjects[i];
                }
            }
            return null;
        }

        private IEnumerator OvenProcess()
        {
            settings = GetCurrentSetting();

            // Marking items used makes both trigger callbacks ignore them while they are carried
            // up and burned.
            for (int i = 0; i < inOvenObjects.Count; i++)
            {
                inOvenObjects[i].SetUsed(true);
            }

            Vector3 hydraScale = liftHydra.localScale;

            // The top blocker stays off for the whole run and is switched back on only once the
            // lift is down.
            topBlockCollider.enabled = false;

            onLiftMoveUp.Invoke();
            // t grows by the step's share of liftUpTime, so with liftUpTime 2 and 0.02 s steps the
            // climb takes about 100 steps. The hydraulic's y scale is set to the eased value,
            // replacing whatever y it had.
            for (float t = 0; t < 1f; t += Time.deltaTime / settings.liftUpTime)
            {
                float easeTime = settings.liftEaseIn.Evaluate(t);

                lift.transform.localPosition = Vector3.Lerp(startPos, settings.endPos, easeTime);
                hydraScale.y = easeTime;

                liftHydra.localScale = hydraScale;

                yield return Waiter.waitForFixedUpdate;
            }
            onLiftUp.Invoke();

            // With nothing collected the lift goes straight back down, without burning, animations
            // or waits.
            if (inOvenObjects.Count > 0)
            {
                onStartBurning.Invoke();

                for (int i = 0; i < inOvenObjects.Count; i++)
                {
                    if (inOvenObjects[i] == null)
                    {
                        continue;
                    }

                    inOvenObjects[i].ShowMesh(false);
                }

                // Only the first explosive item explodes here; it is still burned with the others
                // below.
                item = HasExplosiveObjects();
                if (item)
                {
                    item.GetFire().Explode();
                    barrel = item.GetComponent<ItemExplosiveBarrel>();
                    if (barrel != null)
                    {
                        barrel.BlowUp();
                    }

                    // Health only moves down to Defect; an oven already Defect or Broken keeps its
                    // state.
                    if (GetHealth().GetState() != VehicleModuleHealth.State.Defect && GetHealth().GetState() != VehicleModuleHealth.State.Broken)
                    {
                        GetHealth().SetDefect();
                    }

                    // Read again so the waits, burn time and descent below use the defect timings.
                    settings = GetCurrentSetting();
                    API.Vehicle.modules.motor.GetFire().SetFire();
                }

                yield return settings.yieldTimeBeforeAnimations;

                // The two in/out animation pairs run strictly one after another; each in animation
                // is reset once its out animation has started.
                animationIn.PlayState(0);
                yield return animationIn.GetAnimationRoutine();
                animationOut.PlayState(0);
                animationIn.OnReset();
                yield return animationOut.GetAnimationRoutine();

                yield return settings.yieldTimeBetwenn1And2;

                animationInSecond.PlayState(0);
                yield return animationInSecond.GetAnimationRoutine();
                animationOutSecond.PlayState(0);
                animationInSecond.OnReset();
                yield return animationOutSecond.GetAnimationRoutine();

                // Each step adds energy value × (deltaTime / burnTime) per item, so across the
                // loop each item gives about its whole value. Example: value 10, burnTime 2, 0.02
                // s steps: 0.1 per step over 100 steps.
                for (float t = 0; t < 1f; t += Time.deltaTime / settings.burnTime)
                {
                    for (int i = 0; i < inOvenObjects.Count; i++)
                    {
                        if (inOvenObjects[i] == null)
                        {
                            continue;
                        }

                        API.Vehicle.modules.motor.GetEnergy().IncreaseValue(inOvenObjects[i].GetEnergyValue() * (Time.deltaTime / settings.burnTime));
                    }

                    yield return Waiter.waitForFixedUpdate;
                }

                // Each remaining item is destroyed through its fire component and counts once
                // toward the burn achievement.
                for (int i = 0; i < inOvenObjects.Count; i++)
                {
                    if (inOvenObjects[i] == null)
                    {
                        continue;
                    }

                    inOvenObjects[i].GetFire().Destroy();
                    API.AchievementManager.BurnItem();
                }

                // Emptied so the next run starts with only items that enter afterwards.
                inOvenObjects.Clear();
            }

            onLiftMoveDown.Invoke();
            for (float t = 0; t < 1f; t += Time.deltaTime / settings.liftDownTime)
            {
                // While the sensor reports a hit the descent pauses without advancing t, so it
                // resumes from the same height.
                while (collisionCheck.HasHit())
                {
                    yield return Waiter.waitForFixedUpdate;
                }

                float easeTime = settings.liftEaseOut.Evaluate(1f - t);

                lift.transform.localPosition = Vector3.Lerp(settings.endPos, startPos, easeTime);
                // The hydraulic shrinks as the lift falls: with the default curve, y goes from 1
                // down toward 0.
                hydraScale.y = 1f - easeTime;

                liftHydra.localScale = hydraScale;

                yield return Waiter.waitForFixedUpdate;
            }
            onLiftDown.Invoke();

            topBlockCollider.enabled = true;
            // Clearing the reference here is what lets StartOvenProcess start the next run.
            ovenProcessRoutine = null;
        }

        /// <summary>
        /// The Item is looked up on the attached rigidbody first, so colliders on child objects
        /// resolve to the item itself. Items already used, currently taken or already listed are
        /// ignored.
        /// </summary>
        public void OnTriggerEnterProxy(Collider collider)
        {
            if (collider.attachedRigidbody != null)
            {
                item = collider.attachedRigidbody.GetComponent<Item>();
            }
            else
            {
                item = collider.GetComponent<Item>();
            }

            if (item != null && !item.IsUsed() && !item.IsTaken() && !inOvenObjects.Contains(item))
            {
                inOvenObjects.Add(item);
            }
        }

        public void OnTriggerExitProxy(Collider collider)
        {
            // Only unused items are removed; items that are part of a run stay until the run
            // clears the list.
            item = collider.attachedRigidbody != null ? collider.attachedRigidbody.GetComponent<Item>() : collider.GetComponent<Item>();

            if (item != null && !item.IsUsed() && inOvenObjects.Contains(item))
            {
                inOvenObjects.Remove(item);
            }
        }

        public void SetBrokenAtEnd()
        {
            brokenAtEnd = true;
        }

        public override void OnActivate()
        {
        }

        public override void OnDeactivate()
        {
        }
    }
}
