using Alvitec.Toolset.PostProcessor;
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// An object the character can take, carry and drop; it burns in the oven for energy,
    /// catches fire from fire particles and is picked up by the item collector.
    /// </summary>
    public sealed class Item : PostProcessBehaviour
    {
        public delegate void OnItemChange(Item item);

        [Header("Settings")]
        [Tooltip("energy the oven gains when it burns this item")]
        [SerializeField] private float energyValue = 10f;
        [SerializeField] private bool takeable = true;
        [Tooltip("offset to the character's item position while carried")]
        [SerializeField] private Vector2 takeOffset;
        [SerializeField] private ItemFire fire;

        [Header("References (filled by OnPostProcess when empty)")]
        [SerializeField] private Rigidbody body;
        [SerializeField] private Collider[] colliders;
        [SerializeField] private Renderer[] meshes;

        private Transform[] colliderParents;
        private Transform originalParent;
        private bool isTaken;
        private bool isUsed;
        private bool isDestroyed;

        private event OnItemChange onTake;
        private event OnItemChange onRelease;
        private event OnItemChange onDestroy;

        /// <summary>
        /// Finds the rigidbody, colliders and meshes of the item when they are not set.
        /// </summary>
        public override void OnPostProcess()
        {
            if (body == null)
            {
                body = GetComponent<Rigidbody>();
            }

            if (colliders == null || colliders.Length == 0)
            {
                colliders = GetComponentsInChildren<Collider>(true);
            }

            if (meshes == null || meshes.Length == 0)
            {
                meshes = GetComponentsInChildren<MeshRenderer>(true);
            }
        }

        private void Awake()
        {
            OnPostProcess();

            colliderParents = new Transform[colliders.Length];
            for (int i = 0; i < colliders.Length; i++)
            {
                colliderParents[i] = colliders[i].transform.parent;
            }

            originalParent = transform.parent;
            fire.Init(this, API.Settings);
        }

        private void OnParticleCollision(GameObject other)
        {
            fire.OnFireHit(other);
        }

        private void OnDestroy()
        {
            NotifyDestroy();
        }

        #region State

        public bool IsTaken()
        {
            return isTaken;
        }

        public void SetTaken(bool state)
        {
            isTaken = state;

            if (state)
            {
                onTake?.Invoke(this);
            }
            else
            {
                onRelease?.Invoke(this);
            }
        }

        public bool IsUsed()
        {
            return isUsed;
        }

        public void SetUsed(bool state)
        {
            isUsed = state;
        }

        public bool IsTakeable()
        {
            return takeable;
        }

        public float GetEnergyValue()
        {
            return energyValue;
        }

        public ItemFire GetFire()
        {
            return fire;
        }

        public Vector2 GetTakeOffset()
        {
            return takeOffset;
        }

        #endregion

        #region Physics and transform

        /// <summary>
        /// Turns the rigidbody's simulation on or off (the game passes no velocity source).
        /// </summary>
        public void EnablePhysics(bool state, Rigidbody velocitySource = null)
        {
            body.isKinematic = !state;
        }

        /// <summary>
        /// Turns the item's solid (non-trigger) colliders on or off.
        /// </summary>
        public void EnablePhysicColliders(bool state)
        {
            for (int i = 0; i < colliders.Length; i++)
            {
                if (!colliders[i].isTrigger)
                {
                    colliders[i].enabled = state;
                }
            }
        }

        /// <summary>
        /// Parents the item; a temporary parent (e.g. the carrying character) does not replace the original parent.
        /// </summary>
        public void SetParent(Transform parent, bool temporary = false)
        {
            transform.SetParent(parent, true);

            if (!temporary)
            {
                originalParent = parent;
            }
        }

        public void SetOrginalParent(Transform parent)
        {
            originalParent = parent;
            transform.SetParent(parent, true);
        }

        public Transform GetOriginalParent()
        {
            return originalParent;
        }

        /// <summary>
        /// Moves the item's colliders (not the one on the item itself) under the given parent;
        /// the item's own transform puts them back where they were.
        /// </summary>
        public void SetCollidersParentTo(Transform parent)
        {
            for (int i = 0; i < colliders.Length; i++)
            {
                if (colliders[i].transform == transform)
                {
                    continue;
                }

                colliders[i].transform.SetParent(parent == transform ? colliderParents[i] : parent, true);
            }
        }

        public void MoveToLocal(Vector3 localPosition)
        {
            transform.localPosition = localPosition;
        }

        public Rigidbody GetRigidbody()
        {
            return body;
        }

        public Vector3 GetPosition()
        {
            return transform.position;
        }

        public Transform GetTransform()
        {
            return transform;
        }

        public void ShowMesh(bool state)
        {
            for (int i = 0; i < meshes.Length; i++)
            {
                if (meshes[i] != null)
                {
                    meshes[i].enabled = state;
                }
            }
        }

        #endregion

        /// <summary>
        /// Destroys the item after the delay; it can no longer be taken and the destroy listeners are told at once.
        /// </summary>
        public void Destroy(float delay)
        {
            takeable = false;
            NotifyDestroy();
            Object.Destroy(gameObject, delay);
        }

        private void NotifyDestroy()
        {
            if (isDestroyed)
            {
                return;
            }

            isDestroyed = true;
            onDestroy?.Invoke(this);
        }

        #region Listeners

        public void AddOnTakeListener(OnItemChange listener)
        {
            onTake += listener;
        }

        public void RemoveOnTakeListener(OnItemChange listener)
        {
            onTake -= listener;
        }

        public void AddOnReleaseListener(OnItemChange listener)
        {
            onRelease += listener;
        }

        public void RemoveOnReleaseListener(OnItemChange listener)
        {
            onRelease -= listener;
        }

        public void AddOnDestroyListener(OnItemChange listener)
        {
            onDestroy += listener;
        }

        public void RemoveOnDestroyListener(OnItemChange listener)
        {
            onDestroy -= listener;
        }

        #endregion
    }
}
