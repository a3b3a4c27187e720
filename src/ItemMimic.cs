/*
 * Copies the target item's position onto this object every physics step, writing only when the two
 * positions differ.
 */
using UnityEngine;

// Mimics an item's position
namespace Alvitec.FarLoneSails
{
    public class ItemMimic : MonoBehaviour
    {
        [SerializeField]
        private Item targetItem;

        private void FixedUpdate()
        {
            if (transform.position != targetItem.GetPosition())
            {
                transform.position = targetItem.GetPosition();
            }
        }
    }
}
