/*
 * Reacts to particle collisions reported through a proxy. It raises onCollision, then for each
 * collision of ps with relevantGO it takes the first idle sound from the pool, moves it to the hit
 * point and plays it, optionally spawning an object there first.
 */
using UnityEngine;
using Alvitec.Toolset;
using FMODUnity;
using UnityEngine.Events;
using System.Collections.Generic;

namespace Alvitec.FarLoneSails
{
    public class ParticleListener : MonoBehaviour, IParticleCollisionProxy
    {
        [Header("Observables")]
        [SerializeField]
        private ParticleSystem ps;
        [SerializeField]
        private GameObject relevantGO;

        [Header("FMODEvent Pool")]
        [SerializeField]
        private FmodEvent[] pooledEvents;

        [Header("Spawn Object at Impact")]
        [SerializeField]
        private GameObject obj;
        [SerializeField]
        private Vector3 offset;

        [Header("Events")]
        [SerializeField]
        private UnityEvent onCollision;

        //Cache
        List<ParticleCollisionEvent> collisionEvents = new List<ParticleCollisionEvent>();

        public void OnParticleCollisionProxy(GameObject other)
        {
            onCollision.Invoke();

            //Shooting the particles on the list of collisions
            ps.GetCollisionEvents(relevantGO, collisionEvents);

            for (int i = 0; i < collisionEvents.Count; i++)
            {
                // A collision that finds every pooled event busy gets no sound and no spawned
                // object, so the pool size caps the effects per call.
                for (int b = 0; b < pooledEvents.Length; b++)
                {
                    if (!pooledEvents[b].IsPlaying())
                    {
                        if (obj != null)
                        {
                            //Spawn object at particle
                            GameObject newObj = Instantiate(obj, collisionEvents[i].intersection + offset, Quaternion.Euler(0f, UnityEngine.Random.Range(0, 360), 0f));
                            // The spawned object sits at the hit point plus offset, with a random
                            // turn about the vertical axis, and is parented to this object.
                            newObj.transform.SetParent(transform);
                        }

                        pooledEvents[b].transform.position = collisionEvents[i].intersection;

                        //Play sound
                        pooledEvents[b].Play();

                        // Only one pooled event is used per collision.
                        break;
                    }
                }
            }
        }
    }
}
