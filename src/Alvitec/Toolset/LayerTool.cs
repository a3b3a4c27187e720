using UnityEngine;

namespace Alvitec.Toolset
{
    /// <summary>
    /// Helpers for layers and layer masks.
    /// </summary>
    public static class LayerTool
    {
        /// <summary>
        /// True if the layer is part of the mask.
        /// </summary>
        public static bool IsInLayer(LayerMask mask, int layer)
        {
            return (mask.value & (1 << layer)) != 0;
        }
    }
}
