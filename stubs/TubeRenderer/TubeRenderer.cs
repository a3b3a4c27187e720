// Stand-in for the TubeRenderer asset: keeps the tube's points (local to its transform); draws nothing.
using UnityEngine;

public class TubeRenderer : MonoBehaviour
{
    public Vector3[] points = new Vector3[0];

    /// <summary>True once MarkDynamic was called (the mesh is rebuilt often).</summary>
    public bool isDynamic { get; private set; }

    public void MarkDynamic()
    {
        isDynamic = true;
    }
}
