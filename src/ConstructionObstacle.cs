/*
 * Makes a collider and a renderer act as one switchable obstacle. Start copies both components'
 * enabled flags into the cached fields, the getters return those cached values, and each setter
 * updates a flag together with its component.
 */
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    public sealed class ConstructionObstacle : MonoBehaviour
    {
        [SerializeField] private bool isHard;
        [SerializeField] private bool isActive;

        private void Start()
        {
            isHard = GetComponent<Collider>().enabled;
            isActive = GetComponent<Renderer>().enabled;
        }

        public bool IsHard()
        {
            return isHard;
        }

        public void SetHard(bool state)
        {
            isHard = state;
            GetComponent<Collider>().enabled = state;
        }

        public bool IsActive()
        {
            return isActive;
        }

        /// <summary>
        /// SetHard runs first, so hiding an obstacle also turns off its collision. SetHard on its
        /// own never touches the renderer.
        /// </summary>
        public void SetActive(bool state)
        {
            SetHard(state);
            GetComponent<Renderer>().enabled = state;
            isActive = state;
        }
    }
}
