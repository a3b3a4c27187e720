/*
 * Tracks how often an item is hit by fire or water sources and turns that count into a burn.
 * Enough fire hits start the flame particles and a timed countdown, and water hits bring the count
 * back down and put the flame out at zero. The owning item must call Init first, because OnFireHit
 * reads the item and the layer settings stored there, and Init also applies any particle
 * overrides. Once the item is burning, the FireCounter coroutine runs on the item and calls
 * Destroy after timeToBurn seconds. Destroy hides and freezes the item, stops the fire, raises the
 * burn-down event, optionally explodes and schedules the item's removal.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using Alvitec.Toolset;
using Alvitec.FarLoneSails.SaveGame;

namespace Alvitec.FarLoneSails
{
    [System.Serializable]
    public sealed class ItemFire
    {
        [SerializeField]
        private ParticleSystem fireParticle;
        [SerializeField]
        private bool isBurnable = true;
        [SerializeField]
        private int fireHitsTillFire = 30;
        [SerializeField]
        private float timeToBurn = 10f;
        [SerializeField]
        private float delayBeforeDestroy = 2f;
        [SerializeField]
        private FireParticleSettings particleSettings;
        [SerializeField]
        private Explosion explosion;
        [SerializeField]
        private Events events;

        private Item item;
        private Settings settings;

        /// <summary>
        /// Net hit count, kept in the range 0..fireHitsTillFire. Fire-layer hits raise it and
        /// repair-area hits lower it.
        /// </summary>
        private int hitCounter;
        /// <summary>
        /// Handle of the burn countdown, kept so that a new ignition or Stop can cancel it through
        /// the item.
        /// </summary>
        private Coroutine fireCounterRoutine;

        /// <summary>
        /// Built once on first use and reused for later burns, so timeToBurn is read only the first
        /// time.
        /// </summary>
        private YieldInstruction yieldTimeToBurn;

        /// <summary>
        /// Writing to this module in ApplyParticleSettings changes the particle system itself,
        /// because Unity's particle modules forward to their system.
        /// </summary>
        private ParticleSystem.MainModule mainModule;

        /// <summary>
        /// Set by Destroy. From then on Start returns at once, so a late fire hit cannot relight a
        /// burnt item.
        /// </summary>
        private bool isDestroying;

        public Explosion GetExplosion ()
        {
            return explosion;
        }

        /// <summary>
        /// Gets called from item when its regitered
        /// </summary>
        /// <param name="item"></param>
        public void Init (Item item, Settings settings)
        {
            this.item = item;
            this.settings = settings;
            ApplyParticleSettings();
        }

        /// <summary>
        /// Gets called when the item enters the fire trigger
        /// </summary>
        public void OnFireHit (GameObject source)
        {
            // Hits on items that are not burnable, or that are in use, are ignored, and the
            // counter is left as it is.
            if (isBurnable && !item.IsUsed())
            {
                if (fireParticle == null)
                {
                    if (Application.isEditor)
                    {
                        Debug.LogWarning(item.name + ": no fireParticle system attached!");
                    }
                    return;
                }

                //To avoid burning coroutine spam while stepping on the ignited source
                if (source == fireParticle.gameObject)
                {
                    return;
                }

                //Get which layer was fired
                if (source.layer == settings.GetLayerConfig().fire.LayerIndex)
                {
                    //Add one hit
                    hitCounter = Mathf.Clamp(hitCounter + 1, 0, fireHitsTillFire);

                    //If enough hits
                    if (hitCounter == fireHitsTillFire)
                    {
                        // Fire hits that arrive while the count is already at the cap call Start
                        // again. Start returns early while the particle is playing.
                        Start();
                    }
                }

                //Check if hit was water
                if (source.layer == settings.GetLayerConfig().repairArea.LayerIndex)
                {
                    //Remove one hit
                    hitCounter = Mathf.Clamp(hitCounter - 1, 0, fireHitsTillFire);
                    // Stop runs only when water has brought the count to zero. With a cap of 30, a
                    // fully lit item needs 30 water hits. Every further water hit at zero calls
                    // Stop again and raises onFireStop again.
                    if (hitCounter == 0)
                    {
                        Stop();
                    }
                }
            }
        }

        private void Start ()
        {
            if (isDestroying)
            {
                return;
            }

            //Check explosion mode
            if (explosion.enabled && explosion.mode == Explosion.Mode.OnFire)
            {
                // In OnFire mode the burning phase is skipped. Destroy hides the item and, because
                // the explosion is enabled, fires it at once.
                Destroy();
                return;
            }

            // Prevents the flame and the countdown from restarting on each extra hit at the cap.
            if (!fireParticle.isPlaying)
            {
                fireParticle.Play();
                events.onFireStart.Invoke();
                // Any earlier countdown is cancelled, so only one coroutine is left that can call
                // Destroy.
                if (fireCounterRoutine != null)
                {
                    item.StopCoroutine(fireCounterRoutine);
                }
                // Runs on the item's MonoBehaviour, because this plain serializable class cannot
                // start coroutines itself.
                fireCounterRoutine = item.StartCoroutine(FireCounter());
            }
        }

        /// <summary>
        /// Counts the time the item should burn till its destruction
        /// </summary>
        private IEnumerator FireCounter()
        {
            if (yieldTimeToBurn == null)
            {
                yieldTimeToBurn = new WaitForSeconds(timeToBurn);
            }
            yield return yieldTimeToBurn;
            Destroy();
            yield break;
        }

        /// <summary>
        /// Stops the fire effects
        /// </summary>
        private void Stop ()
        {
            // Checked here because Destroy can reach Stop on an item that has no particle system,
            // while the hit path returns early in that case.
            if (fireParticle != null)
            {
                fireParticle.Stop();
            }
            events.onFireStop.Invoke();

            if (fireCounterRoutine != null)
            {
                item.StopCoroutine(fireCounterRoutine);
            }
        }

        /// <summary>
        /// Called when the item burns down
        /// </summary>
        public void Destroy()
        {
            isDestroying = true;

            // If Init was never called there is no item, and Destroy only sets the flag.
            if (item != null)
            {
                item.ShowMesh(false);
                item.EnablePhysics(false);
                Stop();

                events.onBurnDown.Invoke();

                // Fires in both explosion modes whenever the explosion is enabled. A second call
                // to Explode does nothing.
                if (explosion.enabled)
                {
                    Explode();
                }

                item.Destroy(delayBeforeDestroy);
            }
        }

        /// <summary>
        /// Call the explosion
        /// </summary>
        public void Explode ()
        {
            // One-shot guard: onExplode runs at most once for each Explosion instance.
            if (!explosion.done)
            {
                explosion.onExplode.Invoke();
                explosion.done = true;
            }
        }

        /// <summary>
        /// Sets the desired settings for the specified particles
        /// </summary>
        private void ApplyParticleSettings ()
        {
            // Without overrideParticle the particle system keeps its authored values.
            if (particleSettings.overrideParticle)
            {
                mainModule = fireParticle.main;
                mainModule.maxParticles = particleSettings.maxParticles;

                ParticleSystem.EmissionModule emissionModule = fireParticle.emission;
                // MinMaxCurve is a struct, so the rate is changed on a copy and then assigned
                // back.
                ParticleSystem.MinMaxCurve emisionRate = emissionModule.rateOverTime;
                emisionRate.constant = particleSettings.emissionRate;
                emissionModule.rateOverTime = emisionRate;

                ParticleSystem.CollisionModule collisionModule = fireParticle.collision;
                collisionModule.quality = particleSettings.collisionQuality;
                collisionModule.radiusScale = particleSettings.collisionScale;
                collisionModule.collidesWith = particleSettings.collidesWith;
            }
        }

        /// <summary>
        /// Explosions class
        /// </summary>
        [System.Serializable]
        public class Explosion
        {
            public bool enabled;
            /// <summary>
            /// OnFire destroys the item as soon as it ignites. OnDestroy lets it burn for
            /// timeToBurn first. In both modes Explode is called from Destroy.
            /// </summary>
            public Mode mode;
            public UnityEvent onExplode;

            [HideInInspector]
            public bool done;

            public enum Mode
            {
                OnFire,
                OnDestroy
            }
        }

        /// <summary>
        /// Particle events
        /// </summary>
        [System.Serializable]
        public class Events
        {
            public UnityEvent onFireStart;
            public UnityEvent onFireStop;
            /// <summary>
            /// Raised from Destroy after the fire has stopped and before the explosion.
            /// </summary>
            public UnityEvent onBurnDown;
        }

        /// <summary>
        /// Holds settings for the particles
        /// </summary>
        [System.Serializable]
        public class FireParticleSettings
        {
            public bool overrideParticle;
            public int maxParticles = 15;
            public int emissionRate = 5;
            public ParticleSystemCollisionQuality collisionQuality;
            public float collisionScale = 0.5f;
            public LayerMask collidesWith;
            
        }
    }
}
