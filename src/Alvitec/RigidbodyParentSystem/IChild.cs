using UnityEngine;
using UnityEngine.EventSystems;

namespace Alvitec.RigidbodyParentSystem
{
    /// <summary>
    /// Receives the motion of an <see cref="IParent"/> (sent through ExecuteEvents).
    /// </summary>
    public interface IChild : IEventSystemHandler
    {
        /// <summary>Called every physics step with the parent's velocity at the child and its angular velocity.</summary>
        void OnParentForce(Vector3 force, Vector3 angularVelocity, ForceType forceType);

        /// <summary>Called when the child is added to (true) or removed from (false) a parent.</summary>
        void OnParentActive(bool state, IParent parent);
    }
}
