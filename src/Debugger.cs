using UnityEngine;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// The developer debugger, switched on and off in the dev settings.
    /// </summary>
    public sealed class Debugger : MonoBehaviour
    {
        [SerializeField]
        private bool isOn = false;
        [SerializeField]
        private VisualizationDebugger visualization = null;

        public bool IsOn()
        {
            return isOn;
        }

        public void SetOn(bool state)
        {
            isOn = state;
            Debug.Log("Debugger: " + (state ? "on" : "off"));
        }

        /// <summary>
        /// The visualization mode while the debugger is on; Normal otherwise.
        /// </summary>
        public VisualizationDebugger.VisualMode GetVisualMode()
        {
            if (!isOn || visualization == null)
            {
                return VisualizationDebugger.VisualMode.Normal;
            }
            return visualization.GetMode();
        }
    }
}
