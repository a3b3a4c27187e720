/*
 * Answers ground and wall queries for a character by casting rays from its feet position against
 * two editable layer masks. Init must run first so the owner transform is known; until then no
 * collider counts as the character's own. Both checks go through Cast, which fills one shared
 * 16-slot buffer, drops colliders under the owner and keeps the nearest remaining hit.
 */
using System;
using UnityEngine;

namespace Alvitec.SideScrollerCharacterController
{
    /// <summary>
    /// Ground and wall checks of the <see cref="CharacterMotor"/> by raycasts. Colliders of the character itself are skipped.
    /// </summary>
    [Serializable]
    public class CharacterRaycaster
    {
        [SerializeField] private LayerMask groundCheckMask;
        [SerializeField] private LayerMask wallCheckMask;

        [Tooltip("Height above the feet the ground rays start; steps up to it are climbed.")]
        [SerializeField] private float groundRayOffset = 0.5f;
        [SerializeField] private float groundCheckDistance = 0.15f;
        [Tooltip("Distance of the left and right ground rays from the center.")]
        [SerializeField] private float groundRayWidth = 0.2f;
        [SerializeField] private float wallRayHeight = 1.2f;
        [SerializeField] private float wallCheckDistance = 0.4f;

        /// <summary>
        /// Shared by every cast. Physics.RaycastNonAlloc stores at most 16 hits, so further hits
        /// along a ray are dropped.
        /// </summary>
        private readonly RaycastHit[] hits = new RaycastHit[16];
        private Transform owner;

        public void Init(Transform owner)
        {
            this.owner = owner;
        }

        public void AddLayerToGroundCheck(int layer)
        {
            // Sets the layer's bit; for example, layer 8 ORs in 256. The Remove methods clear that
            // same bit.
            groundCheckMask = groundCheckMask | (1 << layer);
        }

        public void RemoveLayerToGroundCheck(int layer)
        {
            groundCheckMask = groundCheckMask & ~(1 << layer);
        }

        public void AddLayerToWallCheck(int layer)
        {
            wallCheckMask = wallCheckMask | (1 << layer);
        }

        public void RemoveLayerToWallCheck(int layer)
        {
            wallCheckMask = wallCheckMask & ~(1 << layer);
        }

        public LayerMask GetWallCheckMask()
        {
            return wallCheckMask;
        }

        /// <summary>Casts down at the center and both sides of the feet.</summary>
        /// <param name="groundHit">The highest ground hit.</param>
        /// <returns>True if ground is below the feet, within the check distance.</returns>
        public bool CheckGround(Vector3 feet, out RaycastHit groundHit)
        {
            groundHit = default(RaycastHit);
            bool found = false;
            for (int i = -1; i <= 1; i++)
            {
                // With feet at (0,0,0), offset 0.5 and width 0.2, the rays start at x -0.2, 0 and
                // 0.2 at height 0.5. They reach 0.65 down, to 0.15 below the feet.
                var origin = feet + Vector3.up * groundRayOffset + Vector3.right * (groundRayWidth * i);
                // Keeps the highest hit over all three rays, so ground under any one side counts,
                // and a step edge wins over lower ground.
                if (Cast(origin, Vector3.down, groundRayOffset + groundCheckDistance, groundCheckMask, out RaycastHit hit)
                    && (!found || hit.point.y > groundHit.point.y))
                {
                    groundHit = hit;
                    found = true;
                }
            }
            return found;
        }

        /// <summary>Casts sideways at a low and a high point of the body.</summary>
        /// <returns>True if a wall blocks the way in the given direction.</returns>
        public bool CheckWall(Vector3 feet, Vector3 dir)
        {
            // The lower ray starts 0.1 above where the ground rays start, so a step low enough for
            // CheckGround to find is not reported as a wall.
            return Cast(feet + Vector3.up * (groundRayOffset + 0.1f), dir, wallCheckDistance, wallCheckMask, out _)
                || Cast(feet + Vector3.up * wallRayHeight, dir, wallCheckDistance, wallCheckMask, out _);
        }

        private bool Cast(Vector3 origin, Vector3 dir, float distance, int mask, out RaycastHit nearest)
        {
            nearest = default(RaycastHit);
            float nearestDistance = float.MaxValue;
            int count = Physics.RaycastNonAlloc(origin, dir, hits, distance, mask, QueryTriggerInteraction.Ignore);
            for (int i = 0; i < count; i++)
            {
                if (IsOwnCollider(hits[i].collider))
                {
                    continue;
                }
                // Hits come in no set order, so the nearest is picked by squared distance, which
                // orders the same as distance.
                float d = (hits[i].point - origin).sqrMagnitude;
                if (d < nearestDistance)
                {
                    nearestDistance = d;
                    nearest = hits[i];
                }
            }
            return nearestDistance < float.MaxValue;
        }

        private bool IsOwnCollider(Collider collider)
        {
            // Walks up to the root, so colliders on the owner and on any of its children are
            // skipped.
            for (var t = collider.transform; t != null; t = t.parent)
            {
                if (t == owner)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
