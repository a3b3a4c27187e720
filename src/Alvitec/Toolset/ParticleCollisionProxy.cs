using UnityEngine;

namespace Alvitec.Toolset
{
    /// <summary>
    /// Receives particle collisions forwarded by a <see cref="ParticleCollisionForwarder"/>.
    /// </summary>
    public interface IParticleCollisionProxy
    {
        void OnParticleCollisionProxy(GameObject other);
    }

    /// <summary>
    /// Forwards Unity's OnParticleCollision of this game object to a target
    /// (the serialized one, else the nearest behaviour in the parents that implements <see cref="IParticleCollisionProxy"/>).
    /// </summary>
    [AddComponentMenu("Alvitec/Toolset/Particle Collision Forwarder")]
    public sealed class ParticleCollisionForwarder : MonoBehaviour
    {
        [Tooltip("receiver (IParticleCollisionProxy); empty: searched in the parents")]
        [SerializeField] private MonoBehaviour target;

        private void OnParticleCollision(GameObject other)
        {
            if (target == null)
            {
                target = FindTarget();
            }

            var proxy = target as IParticleCollisionProxy;
            if (proxy != null)
            {
                proxy.OnParticleCollisionProxy(other);
            }
        }

        private MonoBehaviour FindTarget()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var behaviour = t.GetComponent<IParticleCollisionProxy>() as MonoBehaviour;
                if (behaviour != null)
                {
                    return behaviour;
                }
            }

            return null;
        }
    }
}
