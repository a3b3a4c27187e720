// Stand-in for the Unity engine: Rigidbody (integrated by Physics each step), Rigidbody2D and joints (plain values).
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        /// <summary>
        /// Unlike this stub, Unity also defines FreezePosition (14) and FreezeAll (126).
        /// </summary>
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112
    }

    public class Rigidbody : Component
    {
        internal Vector3 m_Velocity, m_AngularVelocity;    // angular in rad/s
        internal Vector3 m_Force, m_Torque;                 // accumulated accelerations (per second) for the next step
        internal Vector3 m_VelocityChange, m_AngularChange; // accumulated instant changes for the next step
        internal Vector3 m_Pos;
        internal Quaternion m_Rot = Quaternion.identity;
        internal Vector3? m_MovePosition;
        internal Quaternion? m_MoveRotation;
        internal bool m_Sleeping;
        internal bool m_KinematicMoved; // a kinematic body moved by MovePosition/MoveRotation this step (else it follows its parent)
        float m_Mass = 1f;
        bool m_IsKinematic;

        public float mass { get => m_Mass; set => m_Mass = Math.Max(1e-7f, value); }
        public float drag { get; set; }
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get => m_IsKinematic; set { m_IsKinematic = value; if (value) { m_MovePosition = null; m_MoveRotation = null; } } }
        public bool detectCollisions { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }
        // Unity's defaults: angular drag 0.05, max angular velocity 7 rad/s; the center of mass is the transform's position, the inertia tensor one.
        internal const float AngularDrag = 0.05f, MaxAngularVelocity = 7f;

        public Vector3 velocity { get => m_Velocity; set { m_Velocity = value; m_Sleeping = false; } }
        public Vector3 angularVelocity { get => m_AngularVelocity; set { m_AngularVelocity = value; m_Sleeping = false; } }

        /// <summary>
        /// In this stub, position and rotation read and write the transform directly, so a new
        /// value shows at once. In Unity, Rigidbody.position is the physics body's own position,
        /// and the transform follows only after the next physics step.
        /// </summary>
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        public void MovePosition(Vector3 position)
        {
            if (isKinematic) m_MovePosition = position; else this.position = position;
            m_Sleeping = false;
        }
        public void MoveRotation(Quaternion rot)
        {
            if (isKinematic) m_MoveRotation = rot; else rotation = rot;
            m_Sleeping = false;
        }

        /// <summary>
        /// Here the mode must always be given, unlike Unity, where AddForce and AddTorque default
        /// it to ForceMode.Force.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: m_Force += force / mass; break;
                case ForceMode.Acceleration: m_Force += force; break;
                case ForceMode.Impulse: m_VelocityChange += force / mass; break;
                case ForceMode.VelocityChange: m_VelocityChange += force; break;
            }
            m_Sleeping = false;
        }
        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: m_Torque += torque / mass; break;
                case ForceMode.Acceleration: m_Torque += torque; break;
                case ForceMode.Impulse: m_AngularChange += torque / mass; break;
                case ForceMode.VelocityChange: m_AngularChange += torque; break;
            }
            m_Sleeping = false;
        }
        /// <summary>
        /// Always uses ForceMode.Force, unlike Unity, whose AddForceAtPosition takes an optional
        /// mode.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position)
        {
            AddForce(force, ForceMode.Force);
            AddTorque(Vector3.Cross(position - transform.position, force), ForceMode.Force);
        }

        public Vector3 GetPointVelocity(Vector3 worldPoint) => m_Velocity + Vector3.Cross(m_AngularVelocity, worldPoint - transform.position);

        internal void ApplyConstraints()
        {
            RigidbodyConstraints c = constraints;
            if (c == RigidbodyConstraints.None) return;
            m_Velocity = new Vector3((c & RigidbodyConstraints.FreezePositionX) != 0 ? 0f : m_Velocity.x, (c & RigidbodyConstraints.FreezePositionY) != 0 ? 0f : m_Velocity.y, (c & RigidbodyConstraints.FreezePositionZ) != 0 ? 0f : m_Velocity.z);
            m_AngularVelocity = new Vector3((c & RigidbodyConstraints.FreezeRotationX) != 0 ? 0f : m_AngularVelocity.x, (c & RigidbodyConstraints.FreezeRotationY) != 0 ? 0f : m_AngularVelocity.y, (c & RigidbodyConstraints.FreezeRotationZ) != 0 ? 0f : m_AngularVelocity.z);
        }
        internal Vector3 MaskPosition(Vector3 delta)
        {
            RigidbodyConstraints c = constraints;
            return new Vector3((c & RigidbodyConstraints.FreezePositionX) != 0 ? 0f : delta.x, (c & RigidbodyConstraints.FreezePositionY) != 0 ? 0f : delta.y, (c & RigidbodyConstraints.FreezePositionZ) != 0 ? 0f : delta.z);
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 anchor { get; set; }
        Vector3 m_ConnectedAnchor;
        bool m_Configured;

        // Stand-in step (Unity's defaults: the connected anchor configured automatically, unbreakable, no collision between the two bodies):
        // a spring joint pulls its two anchors together; other joints only keep their values.
        internal void Apply(float dt)
        {
            Rigidbody self = GetComponent<Rigidbody>();
            if (self == null) return;
            if (!m_Configured)
            {
                m_Configured = true;
                Vector3 w = transform.TransformPoint(anchor);
                m_ConnectedAnchor = connectedBody != null ? connectedBody.transform.InverseTransformPoint(w) : w;
            }
            if (!(this is SpringJoint sj)) return;
            Vector3 pa = transform.TransformPoint(anchor);
            Vector3 pb = connectedBody != null ? connectedBody.transform.TransformPoint(m_ConnectedAnchor) : m_ConnectedAnchor;
            Vector3 d = pb - pa;
            float dist = d.magnitude;
            // slack up to maxDistance and half the tolerance; past it the spring pulls by the length beyond, so it takes hold without a kick
            float excess = Math.Max(0f, dist - sj.maxDistance - SpringJoint.Tolerance * 0.5f);
            Vector3 dir = dist > 1e-6f ? d / dist : Vector3.zero;
            Vector3 vb = connectedBody != null ? connectedBody.GetPointVelocity(pb) : Vector3.zero;
            float relv = Vector3.Dot(vb - self.GetPointVelocity(pa), dir);
            Vector3 f = dir * (sj.spring * excess + (excess != 0f ? sj.damper * relv : 0f));
            self.AddForceAtPosition(f, pa);
            if (connectedBody != null) connectedBody.AddForceAtPosition(-f, pb);
        }
    }
    public class SpringJoint : Joint
    {
        internal const float Tolerance = 0.025f;
        public float spring { get; set; } = 10f;
        public float damper { get; set; } = 0.2f;
        public float maxDistance { get; set; }
    }
}
