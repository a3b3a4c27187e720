using UnityEngine;

namespace Alvitec.Toolset
{
    /// <summary>
    /// Debug drawing helpers (visible in the editor's scene view only).
    /// </summary>
    public static class DebugDraw
    {
        /// <summary>
        /// Draws a cross of three lines of the given size at the position.
        /// </summary>
        public static void DrawMarker(Vector3 position, float size, Color color, float duration, bool depthTest = true)
        {
            float half = size * 0.5f;
            Debug.DrawLine(position - Vector3.right * half, position + Vector3.right * half, color, duration, depthTest);
            Debug.DrawLine(position - Vector3.up * half, position + Vector3.up * half, color, duration, depthTest);
            Debug.DrawLine(position - Vector3.forward * half, position + Vector3.forward * half, color, duration, depthTest);
        }
    }
}
