/*
 * Polls the shared InputHandler controls once per Update and turns them into movement and jump
 * values for a character. Jump is held from press to release, jumpForce counts the seconds it is
 * held, and GetJump reports each hold only once. Horizontal locks hide movement in one direction.
 */
using Alvitec.FarLoneSails;
using UnityEngine;

namespace Alvitec.SideScrollerCharacterController {
    public sealed class CharacterInput {

        private float horizontal = 0f;
        private float vertical = 0f;
        private bool jump;
        private bool jumpWasPressed;
        private bool jumpWasReleased;
        private bool jumpLock = false;
        private float jumpForce;
        private float lastTime;
        private bool lockHorizontalLeft;
        private bool lockHorizontalRight;

        public void Update() {
            horizontal = InputHandler.GetControls().Horizontal.Value;
            vertical = InputHandler.GetControls().Vertical.Value;
            jumpWasPressed = InputHandler.GetControls().Jump.WasPressed;
            jumpWasReleased = InputHandler.GetControls().Jump.WasReleased;
            if(jumpWasPressed && !jump) {
                jump = true;
            }
            if(jumpWasReleased) {
                jump = false;
            }
            // Held for 0.5 seconds, jumpForce reaches about 0.5; release resets it to 0.
            if(jump) {
                jumpForce += Time.deltaTime;
            }
            else {
                jumpForce = 0;
            }
        }

        public void ResetJump() {
            jump = false;
            jumpLock = false;
            jumpForce = 0;
        }

        public float GetHorizontal() {
            // A lock zeroes only its own direction, so input the other way still passes.
            if(lockHorizontalLeft && horizontal < 0) {
                return 0f;
            }
            if(lockHorizontalRight && horizontal > 0) {
                return 0f;
            }
            return horizontal;
        }

        public float GetVertical() {
            return vertical;
        }

        public bool GetJump() {
            // Returns true only on the first call of a hold; the lock is released only when a call
            // sees jump already false, so a new press also needs a query in between.
            if(jump && !jumpLock) {
                jumpLock = true;
                return true;
            }
            if(!jump && jumpLock) {
                jumpLock = false;
            }
            return false;
        }

        public float GetJumpForce() {
            return jumpForce;
        }

        public void SetLockHorizontalLeft(bool state) {
            this.lockHorizontalLeft = state;
        }

        public void SetLockHorizontalRight(bool state) {
            this.lockHorizontalRight = state;
        }
    }
}
