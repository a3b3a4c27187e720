using System;
using UnityEngine;

namespace Alvitec.Toolset
{
    /// <summary>
    /// A single layer chosen in the inspector.
    /// </summary>
    [Serializable]
    public class SingleUnityLayer
    {
        [SerializeField]
        private int layerIndex;

        /// <summary>
        /// Index of the layer (0..31).
        /// </summary>
        public int LayerIndex
        {
            get { return layerIndex; }
            set { layerIndex = value; }
        }

        /// <summary>
        /// Mask holding only this layer.
        /// </summary>
        public int Mask
        {
            get { return 1 << layerIndex; }
        }
    }
}
