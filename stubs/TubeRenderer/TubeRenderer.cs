// Stand-in for the TubeRenderer asset: keeps the tube's points (local to its transform); draws nothing.
using UnityEngine;

public class TubeRenderer : MonoBehaviour
{
    public Vector3[] points = new Vector3[0];

    /// <summary>Marks the mesh as rebuilt often; nothing to do here.</summary>
    public void MarkDynamic()
    {
    }
}
