// Stand-in for the Unity engine: colliders (world-space bounds from transform, center, size and scale) and the WheelCollider.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.m_Parent)
                    foreach (Component c in t.m_GameObject.m_Components)
                        if (c is Rigidbody rb && !rb.m_Destroyed) return rb;
                return null;
            }
        }

        // The collider's box in its transform's local space.
        internal virtual void LocalBox(out Vector3 center, out Vector3 size) { center = Vector3.zero; size = Vector3.one; }

        internal bool IsLive => !m_Destroyed && m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy;

        public Bounds bounds
        {
            get
            {
                LocalBox(out Vector3 c, out Vector3 s);
                Transform t = transform;
                Vector3 h = s * 0.5f;
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 p = t.TransformPoint(c + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
                    min = Vector3.Min(min, p);
                    max = Vector3.Max(max, p);
                }
                var b = new Bounds();
                b.SetMinMax(min, max);
                return b;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;
        internal override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = size; }
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        internal override void LocalBox(out Vector3 c, out Vector3 s) { c = Vector3.zero; s = Vector3.one * (radius * 2f); }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        // along the Y axis (Unity's default direction)
        internal override void LocalBox(out Vector3 c, out Vector3 s)
        {
            // The box always runs along local Y, because this class has no direction property,
            // while Unity's CapsuleCollider can also lie along X or Z.
            c = center;
            float d = radius * 2f;
            s = new Vector3(d, Math.Max(height, d), d);
        }
    }

    /// <summary>
    /// Bounds come from the base class's unit box around the transform, not from a mesh as they do
    /// for Unity's MeshCollider.
    /// </summary>
    public class MeshCollider : Collider
    {
    }

    public struct WheelHit
    {
        public Vector3 point, normal;
    }

    // A wheel: a ray down from its center finds the ground within radius + suspensionDistance.
    // Each physics step a grounded wheel pushes its rigidbody along its forward by motorTorque / radius,
    // brakes the rigidbody's velocity along that axis by brakeTorque, and keeps the wheel above the ground.
    public class WheelCollider : Collider
    {
        /// <summary>
        /// There is no spring, damper or friction curve here, so there is no sideways grip; Unity's
        /// WheelCollider models all of these.
        /// </summary>
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float suspensionDistance { get; set; } = 0.3f;
        public float motorTorque { get; set; }
        public float brakeTorque { get; set; }
        public float steerAngle { get; set; }
        public float rpm { get; internal set; }

        internal bool m_Grounded;
        internal WheelHit m_Hit;
        float m_SpinAngle;

        internal override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = Vector3.one * (radius * 2f); }

        internal Vector3 WorldCenter => transform.TransformPoint(center);

        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            Transform t = transform;
            Vector3 down = -t.up;
            float travel = suspensionDistance;
            if (m_Grounded) travel = Mathf.Clamp(Vector3.Dot(m_Hit.point - WorldCenter, down) - radius, 0f, suspensionDistance);
            pos = WorldCenter + down * travel;
            quat = t.rotation * Quaternion.Euler(m_SpinAngle, steerAngle, 0f);
        }

        internal void Step(float dt)
        {
            Rigidbody rb = attachedRigidbody;
            Transform t = transform;
            Vector3 origin = WorldCenter, down = -t.up;
            m_Grounded = Physics.Raycast(origin, down, out RaycastHit h, radius + suspensionDistance, ~0, QueryTriggerInteraction.Ignore, this);
            Vector3 fwd = Quaternion.AngleAxis(steerAngle, t.up) * t.forward;
            if (m_Grounded)
            {
                m_Hit = new WheelHit { point = h.point, normal = h.normal };
            }
            else m_Hit = default;

            if (rb != null && !rb.isKinematic)
            {
                Vector3 along = m_Grounded ? Vector3.ProjectOnPlane(fwd, m_Hit.normal).normalized : fwd;
                if (m_Grounded)
                {
                    // keep the wheel on the ground: its center at least radius above the hit point
                    float gap = h.distance - radius;
                    if (gap < 0f) { rb.m_Pos += -down * -gap; gap = 0f; }
                    float vn = Vector3.Dot(rb.m_Velocity, -down);
                    if (vn * dt < -gap) rb.m_Velocity += -down * (-gap / dt - vn);
                    // drive
                    if (motorTorque != 0f && radius > 0f)
                        rb.m_Velocity += along * (motorTorque / radius / Math.Max(rb.mass, 0.0001f) * dt);
                    // brake
                    if (brakeTorque > 0f && radius > 0f)
                    {
                        float v = Vector3.Dot(rb.m_Velocity, along);
                        float dv = brakeTorque / radius / Math.Max(rb.mass, 0.0001f) * dt;
                        float nv = Math.Abs(v) <= dv ? 0f : v - Math.Sign(v) * dv;
                        rb.m_Velocity += along * (nv - v);
                    }
                }
                float speed = Vector3.Dot(rb.GetPointVelocity(origin), along);
                // Rpm is taken from the body's speed at the wheel, so the wheel never slips; in
                // Unity, rpm follows the wheel's own simulated spin and can differ under slip.
                rpm = radius > 0f ? speed / (2f * Mathf.PI * radius) * 60f : 0f;
            }
            else if (rb != null)
            {
                float speed = Vector3.Dot(rb.GetPointVelocity(origin), fwd);
                rpm = radius > 0f ? speed / (2f * Mathf.PI * radius) * 60f : 0f;
            }
            m_SpinAngle = (m_SpinAngle + rpm / 60f * 360f * dt) % 360f;
        }
    }
}
