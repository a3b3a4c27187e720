/*
 * Trigger area that gives its walk settings and walk sound to a character. When a collider whose
 * attached rigidbody carries a Character enters, the surface passes itself to that character. When
 * one leaves, the character is told to return to its default surface.
 */
using UnityEngine;
using Alvitec.SideScrollerCharacterController;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// A ground area (trigger) with its own walk settings and walk sound,
    /// applied to the character while it is inside.
    /// </summary>
    public sealed class CharacterGroundSurface : MonoBehaviour
    {
        [Tooltip("Motor settings on this surface; none keeps the current ones.")]
        public CharacterMotorSetting settings;

        public CharacterSound.WalkSoundSetting walkSoundSetting;

        private void OnTriggerEnter(Collider collider)
        {
            var character = GetCharacter(collider);
            if (character != null)
            {
                character.ApplyGroundSurface(this);
            }
        }

        private void OnTriggerExit(Collider collider)
        {
            var character = GetCharacter(collider);
            if (character != null)
            {
                character.ApplyDefaultGroundSurface();
            }
        }

        /// <summary>
        /// Colliders without an attached rigidbody give null and are ignored. The Character is
        /// looked up on the rigidbody's object, so child colliders of the character still count.
        /// </summary>
        private static Character GetCharacter(Collider collider)
        {
            return collider.attachedRigidbody != null ? collider.attachedRigidbody.GetComponent<Character>() : null;
        }
    }
}
