// Stand-in for the BezierCurve asset: a path through points, measured and sampled by arc length.
// No caller sets handles, so each segment is the straight line that a cubic Bezier without handles traces.
using System;
using UnityEngine;

[Serializable]
public class BezierPoint
{
    /// <summary>Position local to the curve's transform.</summary>
    public Vector3 position;
}

public class BezierCurve : MonoBehaviour
{
    public BezierPoint[] points = new BezierPoint[0];

    /// <summary>World length of the whole curve.</summary>
    public float length
    {
        get
        {
            float l = 0f;
            for (int i = 1; i < points.Length; i++)
            {
                l += Vector3.Distance(WorldPoint(i - 1), WorldPoint(i));
            }
            return l;
        }
    }

    /// <summary>World point at share t (0..1) of the curve's length.</summary>
    public Vector3 GetPointAt(float t)
    {
        if (points.Length == 0) return transform.position;
        float target = Mathf.Clamp01(t) * length;
        for (int i = 1; i < points.Length; i++)
        {
            Vector3 a = WorldPoint(i - 1);
            Vector3 b = WorldPoint(i);
            float step = Vector3.Distance(a, b);
            if (step > 0f && target <= step)
            {
                return Vector3.Lerp(a, b, target / step);
            }
            target -= step;
        }
        return WorldPoint(points.Length - 1);
    }

    private Vector3 WorldPoint(int i)
    {
        return transform.TransformPoint(points[i].position);
    }
}
