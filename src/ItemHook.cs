/*
 * Catches a free item whose rigidbody enters the proxy trigger and holds it at hookPos as a child
 * of this object, with physics and colliders off, until the item is taken or destroyed. It holds
 * one item at a time, so while actualItem is set, further arrivals are ignored. Listeners
 * registered on the hooked item call OnRemoveItem, which unregisters them, turns colliders back
 * on, restores the original parent and frees the hook.
 */
using UnityEngine;
using UnityEngine.Events;
using Alvitec.Toolset;

namespace Alvitec.FarLoneSails
{
    public sealed class ItemHook : MonoBehaviour , ITriggerProxyRigidbodyTarget
    {
        [SerializeField]
        private Transform hookPos;

        //Events
        [Header("Events")]
        [SerializeField]
        private UnityEvent onHook;
        [SerializeField]
        private UnityEvent onUnhook;

        private Item tmpItem; //To check if the item is connected
        private Item actualItem;

        private Transform tmpTransform;

        private Coroutine connectRoutine;

        public void OnRigidbodyEnterProxy(Rigidbody rigidbody)
        {
            if (actualItem != null)
            {
                return;
            }

            tmpItem = rigidbody.GetComponent<Item>();

            // Items that are already taken are skipped.
            if (tmpItem != null && !tmpItem.IsTaken())
            {
                tmpItem.AddOnTakeListener(OnRemoveItem);
                tmpItem.AddOnDestroyListener(OnRemoveItem);

                tmpItem.EnablePhysics(false);
                tmpItem.EnablePhysicColliders(false);
                tmpItem.SetParent(transform);
                tmpTransform = tmpItem.GetTransform();
                // hookPos.localPosition is copied as the item's position under this transform, so
                // it only matches hookPos when hookPos is a direct child.
                tmpTransform.localPosition = hookPos.localPosition;
                tmpTransform.localRotation = Quaternion.identity;

                rigidbody.isKinematic = true;
                tmpItem.EnablePhysics(false, null);

                actualItem = tmpItem;

                onHook.Invoke();
            }
        }

        public void OnRigidbodyExitProxy(Rigidbody rigidbody)
        {
            //Nothing to do here
        }

        private void OnRemoveItem(Item item)
        {
            // Calls for any item other than the hooked one are ignored.
            if (item == this.actualItem)
            {
                item.RemoveOnTakeListener(OnRemoveItem);
                item.RemoveOnDestroyListener(OnRemoveItem);
                tmpItem.EnablePhysicColliders(true);
                item.SetOrginalParent(null);
                actualItem = null;
                tmpTransform = null;
                tmpItem = null;

                onUnhook.Invoke();
            }
        }
    }
}
