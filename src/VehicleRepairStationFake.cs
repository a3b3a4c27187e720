/*
 * A station with the same rope taking and repair trigger flow as the vehicle repair station, but
 * with no energy cost, no module health counting and no damage events. A character in the trigger
 * presses take to plant the rope and presses again to release it. A static collider entering the
 * proxy starts a repair loop that only waits until that collider is disabled. The rope's break
 * event detaches the holder. Lock(true) breaks the rope and blocks take presses until Lock(false).
 */
using UnityEngine;
using UnityEngine.Events;

using Alvitec.RopeSystem;
using Alvitec.Toolset;

namespace Alvitec.FarLoneSails
{
    public sealed class VehicleRepairStationFake : MonoBehaviour, ITriggerProxyTarget
    {
        [SerializeField, Header("Settings")]
        private LayerMask actors;

        [SerializeField, Header("Events")]
        private VehhicleRepairStationEvents events;

        [SerializeField, Header("References")]
        private Rope rope;
        [SerializeField]
        private Collider repairCollider;
        [SerializeField]
        private ParticleSystem repairIdleParticle;
        [SerializeField]
        private ParticleSystem repairParticle;

        /// <summary>
        /// Holder of the planted rope, used by RemoveRopeFromCharacter when no character is passed.
        /// </summary>
        private Character actualCharacter;
        private Character nearCharacter;

        private Coroutine repairRoutine;

        /// <summary>
        /// While true, OnPressTake ignores every press.
        /// </summary>
        private bool isLocked;

        private void Start()
        {
            rope.onRopePlanted += OnRopePlanted;
            rope.onRopeBreak += OnRopeBreak;
        }

        /// <summary>
        /// The repair collider is enabled whenever the rope is planted and is never disabled here.
        /// The idle particle state is read from the particle system itself.
        /// </summary>
        private void FixedUpdate()
        {
            if (rope.IsPlanted())
            {
                repairCollider.enabled = true;
                if (!repairIdleParticle.isPlaying)
                {
                    repairIdleParticle.Play();
                }
            }
            else if (repairIdleParticle.isPlaying)
            {
                repairIdleParticle.Stop();
            }
        }

        private void OnTriggerEnter(Collider collider)
        {
            if (!collider.isTrigger && LayerTool.IsInLayer(actors, collider.gameObject.layer))
            {
                nearCharacter = collider.attachedRigidbody.GetComponent<Character>();
                nearCharacter.RemoveOnTakeListener(OnPressTake);
                nearCharacter.AddOnTakeListener(OnPressTake);
            }
        }

        private void OnTriggerExit(Collider collider)
        {
            if (!collider.isTrigger && LayerTool.IsInLayer(actors, collider.gameObject.layer))
            {
                if (!rope.IsPlanted() && nearCharacter != null)
                {
                    nearCharacter.RemoveOnTakeListener(OnPressTake);
                }
                nearCharacter = null;
            }
        }

        public void OnTriggerEnterProxy(Collider collider)
        {
            if (collider.GetComponent<Rigidbody>() != null)
            {
                return;
            }

            if (!repairParticle.isPlaying)
            {
                repairParticle.Play();
            }

            if (repairRoutine != null)
            {
                StopCoroutine(repairRoutine);
            }
            repairRoutine = StartCoroutine(Repair(collider));
        }

        public void OnTriggerExitProxy(Collider collider)
        {
            if (collider.GetComponent<Rigidbody>() != null)
            {
                return;
            }

            if (repairParticle.isPlaying)
            {
                repairParticle.Stop();
            }

            if (repairRoutine != null)
            {
                StopCoroutine(repairRoutine);
                repairRoutine = null;
                events.onStopRepair.Invoke();
            }
        }

        /// <summary>
        /// Costs nothing. It clears its handle before OnTriggerExitProxy, so onStopRepair fires
        /// once when the collider is disabled.
        /// </summary>
        private System.Collections.IEnumerator Repair(Collider collider)
        {
            events.onStartRepair.Invoke();
            while (collider.enabled)
            {
                yield return Waiter.waitForFixedUpdate;
            }
            repairRoutine = null;
            events.onStopRepair.Invoke();
            OnTriggerExitProxy(collider);
        }

        /// <summary>
        /// Runs on the rope's break event and from Lock, detaching the current holder.
        /// </summary>
        private void OnRopeBreak()
        {
            BreakRope();
            RemoveRopeFromCharacter();
        }

        /// <summary>
        /// A null argument falls back to actualCharacter; if that is null too, nothing changes.
        /// </summary>
        private void RemoveRopeFromCharacter(Character character = null)
        {
            if (character == null)
            {
                character = actualCharacter;
            }

            if (character == null)
            {
                return;
            }

            if (character.GetRope() == rope)
            {
                character.RemoveRope(rope);
                // A character still in the trigger keeps its listener so it can take the rope
                // again.
                if (character != nearCharacter)
                {
                    character.RemoveOnTakeListener(OnPressTake);
                }
            }
            actualCharacter = null;
        }

        /// <summary>
        /// The lock check comes first. A planted rope is then released by any subscribed press, and
        /// otherwise only the character in the trigger plants it.
        /// </summary>
        private void OnPressTake(Character character)
        {
            if (isLocked)
            {
                return;
            }
            if (rope.IsPlanted())
            {
                BreakRope();
                RemoveRopeFromCharacter(character);
                return;
            }
            if (character == nearCharacter)
            {
                rope.PlantRope(character.transform, character.GetCharacterBody(), new Vector3(0, 0, 0.5f), new Vector3(1, 0, 0), character.GetLookDirection() + new Vector3(0, 180f, 0), false);
                character.SetRope(rope);
                actualCharacter = nearCharacter;
            }
        }

        private void OnRopePlanted(bool state)
        {
            if (state)
            {
                events.onTake.Invoke();
            }
            else
            {
                events.onRelease.Invoke();
            }
        }

        public void BreakRope()
        {
            rope.Clear();
        }

        /// <summary>
        /// Locking first breaks the rope and detaches its holder, then blocks presses. Unlocking
        /// only clears the flag.
        /// </summary>
        public void Lock(bool state)
        {
            if (state)
            {
                OnRopeBreak();
                isLocked = true;
            }
            else
            {
                isLocked = false;
            }
        }
    }
}
