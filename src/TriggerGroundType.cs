using Alvitec.Toolset;
using UnityEngine;
using UnityEngine.Events;
using System;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// A trigger zone that invokes events when a vehicle rigidbody enters or leaves it.
    /// </summary>
    [AddComponentMenu("FarLoneSails/Triggers/Trigger Ground Type")]
    public class TriggerGroundType : MonoBehaviour, ITriggerProxyRigidbodyTarget
    {
        // Settings

        [Header("Settings")]
        [SerializeField]
        private GroundTypeVehicle groundType;
        private GroundTypeVehicle exitGroundType;
        [SerializeField]
        private bool triggerOnce;

        private bool hasBeenTriggered;
        private bool hasExited;

        // Events

        [Header("Events")]

        [SerializeField]
        private UnityEvent onEnterVehicle; // Executed when a rigidbody enters
        [SerializeField]
        private UnityEvent onExitVehicle; // Executed when a rigidbody leaves

        /// <summary>
        /// No rigidbodies are counted here. Each call can fire the event, so a vehicle made of
        /// several rigidbodies fires once per rigidbody unless triggerOnce is set.
        /// </summary>
        public void OnRigidbodyEnterProxy(Rigidbody rigidbody) //whole vehicle
        {
            if (!triggerOnce || (triggerOnce && !hasBeenTriggered))
            {
                onEnterVehicle.Invoke();
                hasBeenTriggered = true;
            }
        }

        public void OnRigidbodyExitProxy(Rigidbody rigidbody)
        {
            // Exit latches separately from enter. With triggerOnce, exit fires at most once, even
            // if no enter fired before it.
            if (!triggerOnce || (!hasExited))
            { 
                onExitVehicle.Invoke();
                hasExited = true;
            }
        }
    }
}
