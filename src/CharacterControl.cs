/*
 * Gives other objects a component whose public methods each forward to the character held by
 * API.Character, for pickup, stuck checks, parenting, wake-up and water state.
 */
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    [AddComponentMenu("FarLoneSails/Control/Character Control")]
    public sealed class CharacterControl : MonoBehaviour
    {
        public bool IsInsideVehicle()
        {
            return API.Character.GetInsideVehicle();
        }

        public void ReleaseItem(Item item)
        {
            API.Character.ReleaseItem(item);
        }

        public void EnableStuckCheck(bool state)
        {
            API.Character.EnableStuckCheck(state);
        }

        public void SetParent(Transform target)
        {
            API.Character.SetParent(target);
        }

        /// <summary>
        /// Passing null detaches the character to the scene root, without the scene move that
        /// FixedUpdate does.
        /// </summary>
        public void SetParentToNull()
        {
            API.Character.SetParent(null);
        }

        public void WakeUpAfterLoading()
        {
            API.Character.WakeUpAfterLoading();
        }

        public void StartAnimation()
        {
            API.Character.StartAnimation();
        }

        public void SetIsInWater(bool isInWater)
        {
            API.Character.SetIsInWater(isInWater);
        }
    }
}
