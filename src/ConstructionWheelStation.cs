/*
 * Runs a wheel swap with two attachers that move between Top and Bottom. ChangePosition and
 * Interact each act only after Activate, and each clears isActive again, so every action needs a
 * fresh Activate. Nothing happens once the new wheels are on Alvitec. At Top, Interact takes the
 * new wheels off the leg or puts them back. At Bottom, it removes the old wheels from Alvitec,
 * attaches the new ones, or plays a hiccup animation when the current state doesn't allow the
 * step. Every action plays its right and left animation as a pair.
 */
using Alvitec.Toolset;
using UnityEngine;
using Alvitec.AnimationSystem;

namespace Alvitec.FarLoneSails
{
    public class ConstructionWheelStation : MonoBehaviour
    {
        /// <summary>
        /// The enum's first member is Top, so an attacher with no other inspector value starts at
        /// Top.
        /// </summary>
        [ShowOnly]
        [SerializeField] private AttacherPosition attacherPosition;

        [Header("Animation References")]
        [SerializeField] private AnimationFollowCurve animationAttacherRight;
        [SerializeField] private AnimationFollowCurve animationAttacherLeft;
        
        [SerializeField] private AnimationFixedPosition detachFromLegRight;
        [SerializeField] private AnimationFixedPosition detachFromLegLeft;
        
        [SerializeField] private AnimationFixedPosition attachToLegRight;
        [SerializeField] private AnimationFixedPosition attachToLegLeft;
        
        [SerializeField] private AnimationFixedPosition detachFromAlvitecRight;
        [SerializeField] private AnimationFixedPosition detachFromAlvitecLeft;
        
        [SerializeField] private AnimationFixedPosition attachToAlvitecRight;
        [SerializeField] private AnimationFixedPosition attachToAlvitecLeft;

        [SerializeField] private AnimationFixedPosition hiccupNoWheelsRight;
        [SerializeField] private AnimationFixedPosition hiccupNoWheelsLeft;
        
        [SerializeField] private AnimationFixedPosition hiccupWheelsCollideRight;
        [SerializeField] private AnimationFixedPosition hiccupWheelsCollideLeft;
        
        [Header("Fake Wheels")]
        [SerializeField] private Transform fakeWheelLeft;
        [SerializeField] private Transform fakeWheelRight;

        /// <summary>
        /// Start state: new wheels on the leg, old wheels on Alvitec, and no new wheels on Alvitec.
        /// </summary>
        private bool newWheelsAreAttachedToLeg = true;
        private bool oldWheelsAreAttachedToAlvitec = true;
        private bool newWheelsAreAttachedToAlvitec;

        /// <summary>
        /// False until Activate is called. ChangePosition and Interact each reset it, even when
        /// only a hiccup plays.
        /// </summary>
        private bool isActive;

        public void ChangePosition()
        {
            if (newWheelsAreAttachedToAlvitec || !isActive) return;
            
            // Going from Top to Bottom plays animation state 0, and going back to Top plays state
            // 1.
            if (attacherPosition == AttacherPosition.Top)
            {
                attacherPosition = AttacherPosition.Bottom;
                animationAttacherRight.PlayState(0);
                animationAttacherLeft.PlayState(0);
            }
            else
            {
                attacherPosition = AttacherPosition.Top;
                animationAttacherRight.PlayState(1);
                animationAttacherLeft.PlayState(1);
            }

            isActive = false;
        }

        public void Interact()
        {
            if (newWheelsAreAttachedToAlvitec || !isActive) return;
            
            if (attacherPosition == AttacherPosition.Top)
            {
                if (newWheelsAreAttachedToLeg)
                {
                    DetachWheelsFromLeg();
                }
                else
                {
                    AttachWheelsToLeg();
                }
            }
            else if (attacherPosition == AttacherPosition.Bottom)
            {
                // A working sequence: at Bottom, detach the old wheels. Move to Top and detach the
                // new wheels from the leg. Move back to Bottom and attach them to Alvitec. Any
                // other order ends in one of the two hiccups.
                if (oldWheelsAreAttachedToAlvitec && newWheelsAreAttachedToLeg)
                {
                    DetachWheelsFromAlvitec();
                }
                else if (!oldWheelsAreAttachedToAlvitec && !newWheelsAreAttachedToAlvitec && !newWheelsAreAttachedToLeg)
                {
                    AttachWheelsToAlvitec();
                }
                else if (oldWheelsAreAttachedToAlvitec)
                {
                    HiccupWheelsCollide();
                }
                else
                {
                    // The old wheels are off but the new ones are still on the leg, so there is
                    // nothing to attach.
                    HiccupNoWheels();
                }
            }

            isActive = false;
        }

        private void DetachWheelsFromAlvitec()
        {
            oldWheelsAreAttachedToAlvitec = false;
            detachFromAlvitecRight.PlayState();
            detachFromAlvitecLeft.PlayState();
            
            // The fake wheels take the rotation the vehicle reports for its front broken wheels at
            // the moment the old wheels come off.
            RotateFakeWheelsToMatchVehicleWheels();
        }
        
        private void DetachWheelsFromLeg()
        {
            newWheelsAreAttachedToLeg = false;
            detachFromLegRight.PlayState();
            detachFromLegLeft.PlayState();
        }
        
        private void AttachWheelsToLeg() 
        {
            newWheelsAreAttachedToLeg = true;
            attachToLegRight.PlayState();
            attachToLegLeft.PlayState();
        }
        
        private void AttachWheelsToAlvitec()
        {
            newWheelsAreAttachedToAlvitec = true;
            attachToAlvitecRight.PlayState();
            attachToAlvitecLeft.PlayState();
            // Attaching is the final step. The guard on newWheelsAreAttachedToAlvitec then blocks
            // every later action, whatever isActive is.
            Deactivate();
        }

        private void HiccupWheelsCollide()
        {
            hiccupWheelsCollideRight.PlayState();
            hiccupWheelsCollideLeft.PlayState();
        }
        
        private void HiccupNoWheels()
        {
            hiccupNoWheelsRight.PlayState();
            hiccupNoWheelsLeft.PlayState();
        }
        
        public void Activate() => isActive = true;

        public void Deactivate() => isActive = false;

        private void RotateFakeWheelsToMatchVehicleWheels()
        {
            fakeWheelLeft.transform.rotation = API.Vehicle.modules.motor.GetWheels().GetFrontLeft().GetBrokenWheelRotation();
            fakeWheelRight.transform.rotation = API.Vehicle.modules.motor.GetWheels().GetFrontRight().GetBrokenWheelRotation();
        }

        private enum AttacherPosition
        {
            Top,
            Bottom
        }
    }
}
