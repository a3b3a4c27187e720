// Stand-in for the Unity engine: Rigidbody (integrated by Physics each step), Rigidbody2D and joints (plain values).
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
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
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get => m_IsKinematic; set { m_IsKinematic = value; if (value) { m_MovePosition = null; m_MoveRotation = null; } } }
        public bool detectCollisions { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }
        public Vector3 centerOfMass { get; set; } = Vector3.zero;
        public Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);
        public Vector3 inertiaTensor { get; set; } = Vector3.one;
        public float maxAngularVelocity { get; set; } = 7f;

        public Vector3 velocity { get => m_Velocity; set { m_Velocity = value; m_Sleeping = false; } }
        public Vector3 angularVelocity { get => m_AngularVelocity; set { m_AngularVelocity = value; m_Sleeping = false; } }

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
            Vector3 inv = new Vector3(1f / Math.Max(inertiaTensor.x, 1e-7f), 1f / Math.Max(inertiaTensor.y, 1e-7f), 1f / Math.Max(inertiaTensor.z, 1e-7f));
            switch (mode)
            {
                case ForceMode.Force: m_Torque += Vector3.Scale(torque, inv) / mass; break;
                case ForceMode.Acceleration: m_Torque += torque; break;
                case ForceMode.Impulse: m_AngularChange += Vector3.Scale(torque, inv) / mass; break;
                case ForceMode.VelocityChange: m_AngularChange += torque; break;
            }
            m_Sleeping = false;
        }
        public void AddForceAtPosition(Vector3 force, Vector3 position) => AddForceAtPosition(force, position, ForceMode.Force);
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }

        public Vector3 GetPointVelocity(Vector3 worldPoint) => m_Velocity + Vector3.Cross(m_AngularVelocity, worldPoint - worldCenterOfMass);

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
        public Vector3 connectedAnchor { get; set; }
        public bool autoConfigureConnectedAnchor { get; set; } = true;
        public float breakForce { get; set; } = float.PositiveInfinity;
        public bool enableCollision { get; set; }
        public Vector3 currentForce { get; internal set; }
        bool m_Configured;

        // Stand-in step: a spring joint pulls its two anchors together; other joints only keep their values.
        internal void Apply(float dt)
        {
            Rigidbody self = GetComponent<Rigidbody>();
            if (self == null) return;
            if (!m_Configured)
            {
                m_Configured = true;
                if (autoConfigureConnectedAnchor)
                {
                    Vector3 w = transform.TransformPoint(anchor);
                    connectedAnchor = connectedBody != null ? connectedBody.transform.InverseTransformPoint(w) : w;
                }
            }
            if (!(this is SpringJoint sj)) return;
            Vector3 pa = transform.TransformPoint(anchor);
            Vector3 pb = connectedBody != null ? connectedBody.transform.TransformPoint(connectedAnchor) : connectedAnchor;
            Vector3 d = pb - pa;
            float dist = d.magnitude;
            float excess = dist > sj.maxDistance ? dist - sj.maxDistance : dist < sj.minDistance ? dist - sj.minDistance : 0f;
            if (Math.Abs(excess) <= sj.tolerance * 0.5f) excess = 0f;
            Vector3 dir = dist > 1e-6f ? d / dist : Vector3.zero;
            Vector3 vb = connectedBody != null ? connectedBody.GetPointVelocity(pb) : Vector3.zero;
            float relv = Vector3.Dot(vb - self.GetPointVelocity(pa), dir);
            Vector3 f = dir * (sj.spring * excess + (excess != 0f ? sj.damper * relv : 0f));
            currentForce = f;
            if (f.magnitude > breakForce)
            {
                Messages.Send(gameObject, "OnJointBreak", f.magnitude, false);
                Object.Destroy(this);
                return;
            }
            self.AddForceAtPosition(f, pa);
            if (connectedBody != null) connectedBody.AddForceAtPosition(-f, pb);
        }
    }
    public class SpringJoint : Joint
    {
        public float spring { get; set; } = 10f;
        public float damper { get; set; } = 0.2f;
        public float minDistance { get; set; }
        public float maxDistance { get; set; }
        public float tolerance { get; set; } = 0.025f;
    }
}
