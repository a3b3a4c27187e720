using UnityEngine;

namespace Alvitec.Toolset
{
    /// <summary>
    /// Extensions for transforms.
    /// </summary>
    public static class TransformExtensions
    {
        /// <summary>
        /// Puts the transform's game object and all its children into the given layer.
        /// </summary>
        public static void SetLayer(this Transform transform, int layer)
        {
            transform.gameObject.layer = layer;

            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).SetLayer(layer);
            }
        }
    }
}
