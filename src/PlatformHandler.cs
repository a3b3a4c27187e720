using UnityEngine;

/// <summary>
/// Base class for platform specific stuff
/// </summary>
namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// Blueprint for platform based implementation of the initialization process
    /// </summary>
    public abstract class PlatformHandler : MonoBehaviour
    {
        /// <summary>
        /// Subclasses report the end of Init, with its result, through TriggerOnInit.
        /// </summary>
        public delegate void OnInit (PlatformHandler handler, bool success);

        /// <summary>
        /// Called from the logic
        /// </summary>
        public abstract void Init();

        private event OnInit onInit;

        /// <summary>
        /// Listeners must be added before the subclass triggers this, or they miss the result.
        /// </summary>
        public void TriggerOnInit (PlatformHandler handler, bool success) 
        {
            if (onInit != null)
            {
                onInit(handler, success);
            }
        }

        public void AddOnInitListener(OnInit listener)
        {
            this.onInit += listener;
        }

        public void RemoveOnInitListener(OnInit listener)
        {
            this.onInit -= listener;
        }
    }
}
