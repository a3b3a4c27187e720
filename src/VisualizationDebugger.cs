using UnityEngine;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// Chooses what the debugger shows of the scene (e.g. only the meshes, without the cover meshes hidden).
    /// </summary>
    public sealed class VisualizationDebugger : MonoBehaviour
    {
        public enum VisualMode
        {
            Normal,
            OnlyMeshes
        }

        [SerializeField]
        private VisualMode mode = VisualMode.Normal;

        public VisualMode GetMode()
        {
            return mode;
        }
    }
}
