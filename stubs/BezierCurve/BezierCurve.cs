// Stand-in for the BezierCurve asset: a cubic Bezier path through points with handles, measured and sampled by arc length.
using System;
using UnityEngine;

[Serializable]
public class BezierPoint
{
    /// <summary>Position local to the curve's transform.</summary>
    public Vector3 position;
    /// <summary>Handle towards the previous point, relative to position.</summary>
    public Vector3 handle1;
    /// <summary>Handle towards the next point, relative to position.</summary>
    public Vector3 handle2;
}

public class BezierCurve : MonoBehaviour
{
    public BezierPoint[] points = new BezierPoint[0];
    public bool close;
    /// <summary>Steps per segment used to measure the curve.</summary>
    public int resolution = 30;

    private int Segments { get { return points.Length < 2 ? 0 : (close ? points.Length : points.Length - 1); } }
    private int Steps { get { return Math.Max(1, resolution); } }

    /// <summary>World length of the whole curve.</summary>
    public float length
    {
        get
        {
            float l = 0f;
            for (int s = 0; s < Segments; s++)
            {
                Vector3 prev = Evaluate(s, 0f);
                for (int k = 1; k <= Steps; k++)
                {
                    Vector3 p = Evaluate(s, (float)k / Steps);
                    l += Vector3.Distance(prev, p);
                    prev = p;
                }
            }
            return l;
        }
    }

    /// <summary>World point at share t (0..1) of the curve's length.</summary>
    public Vector3 GetPointAt(float t)
    {
        if (points.Length == 0) return transform.position;
        if (Segments == 0) return transform.TransformPoint(points[0].position);
        float target = Mathf.Clamp01(t) * length;
        float acc = 0f;
        for (int s = 0; s < Segments; s++)
        {
            Vector3 prev = Evaluate(s, 0f);
            for (int k = 1; k <= Steps; k++)
            {
                Vector3 p = Evaluate(s, (float)k / Steps);
                float step = Vector3.Distance(prev, p);
                if (step > 0f && acc + step >= target)
                {
                    return Evaluate(s, (k - 1 + (target - acc) / step) / Steps);
                }
                acc += step;
                prev = p;
            }
        }
        return Evaluate(Segments - 1, 1f);
    }

    /// <summary>Cubic Bezier between p0 and p3 with control points p1 and p2.</summary>
    public static Vector3 GetCubicCurvePoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        float u = 1f - t;
        return u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3;
    }

    private Vector3 Evaluate(int segment, float t)
    {
        BezierPoint a = points[segment];
        BezierPoint b = points[(segment + 1) % points.Length];
        return transform.TransformPoint(GetCubicCurvePoint(a.position, a.position + a.handle2, b.position + b.handle1, b.position, t));
    }
}
