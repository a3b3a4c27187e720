// Stand-in for the Unity engine: ParticleSystem with its modules (structs that write through to the system, as in Unity),
// MinMaxCurve/MinMaxGradient, EmitParams, ParticleCollisionEvent, ParticlePhysicsExtensions. Nothing is drawn; the particle
// collision path works: each physics step a playing system whose collision module is enabled and sends collision messages
// casts one ray from its transform along its start velocity (range = speed x lifetime, default 10) and sends
// OnParticleCollision to the hit collider's GameObject (argument: the system's GameObject) and to its own (argument: the hit one).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0 }
    public enum ParticleSystemCollisionQuality { }

    public struct ParticleCollisionEvent
    {
        internal Vector3 m_Intersection;
        internal Component m_ColliderComponent;
        public Vector3 intersection => m_Intersection;
    }

    public static class ParticlePhysicsExtensions
    {
        public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, List<ParticleCollisionEvent> collisionEvents)
        {
            collisionEvents.Clear();
            foreach (ParticleCollisionEvent e in ps.m_CollisionEvents)
                if (ParticleSystem.HitBelongsTo(e, go)) collisionEvents.Add(e);
            return collisionEvents.Count;
        }
    }

    public sealed class ParticleSystem : Component
    {
        // ---- value types ----
        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] ParticleSystemCurveMode m_Mode;
            [SerializeField] float m_ConstantMin, m_ConstantMax;
            [SerializeField] AnimationCurve m_CurveMin, m_CurveMax;

            public MinMaxCurve(float constant) { m_Mode = ParticleSystemCurveMode.Constant; m_ConstantMin = 0f; m_ConstantMax = constant; m_CurveMin = null; m_CurveMax = null; }

            public ParticleSystemCurveMode mode { get => m_Mode; set => m_Mode = value; }
            public float constant { get => m_ConstantMax; set => m_ConstantMax = value; }
            public float constantMin { get => m_ConstantMin; set => m_ConstantMin = value; }
            public float constantMax { get => m_ConstantMax; set => m_ConstantMax = value; }
            public AnimationCurve curve { get => m_CurveMax; set => m_CurveMax = value; }
            public AnimationCurve curveMin { get => m_CurveMin; set => m_CurveMin = value; }
            public AnimationCurve curveMax { get => m_CurveMax; set => m_CurveMax = value; }

            // The curve modes give 0: nothing here sets a curve multiplier (0 by default).
            internal float Evaluate(float lerpFactor)
            {
                switch (m_Mode)
                {
                    case ParticleSystemCurveMode.Constant: return m_ConstantMax;
                    case ParticleSystemCurveMode.TwoConstants: return Mathf.Lerp(m_ConstantMin, m_ConstantMax, lerpFactor);
                    default: return 0f;
                }
            }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        [Serializable]
        public struct MinMaxGradient
        {
            [SerializeField] ParticleSystemGradientMode m_Mode;
            [SerializeField] Color m_ColorMax;

            public MinMaxGradient(Color color) { m_Mode = ParticleSystemGradientMode.Color; m_ColorMax = color; }

            public ParticleSystemGradientMode mode { get => m_Mode; set => m_Mode = value; }
            public Color color { get => m_ColorMax; set => m_ColorMax = value; }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        public struct EmitParams
        {
            public float startLifetime { get; set; }
            /// <summary>
            /// A lifetime of 0 or less counts as unset here, so the main module's lifetime is used
            /// instead, unlike Unity, where any value assigned to startLifetime overrides it.
            /// </summary>
            internal bool HasLifetime => startLifetime > 0f;
        }

        // ---- module data (held by the system; the module structs write through to it) ----
        // Unity's defaults of what no module here sets: looping, simulation speed 1, shape at the transform.
        internal sealed class MainData
        {
            /// <summary>
            /// Kept but never read here, unlike Unity, where true starts the system when it is
            /// enabled.
            /// </summary>
            public bool playOnAwake = true;
            /// <summary>
            /// The collision ray ignores gravityModifier and startSize, unlike Unity, where gravity
            /// bends particle paths and size sets each particle's collision radius.
            /// </summary>
            public MinMaxCurve startLifetime = 5f, startSpeed = 5f, startSize = 1f, gravityModifier = 0f;
            public MinMaxGradient startColor = Color.white;
            public int maxParticles = 1000;
        }
        internal sealed class EmissionData { public MinMaxCurve rateOverTime = 10f; }
        internal sealed class VelocityData
        {
            public bool enabled;
            public MinMaxCurve z = 0f;
        }
        internal sealed class CollisionData
        {
            public bool enabled, sendCollisionMessages;
            public ParticleSystemCollisionQuality quality;
            /// <summary>
            /// Kept but never read here, because the cast is a thin ray, unlike Unity, where this
            /// scales each particle's collision radius.
            /// </summary>
            public float radiusScale = 1f;
            public LayerMask collidesWith = -1;
        }

        internal readonly MainData m_Main = new MainData();
        internal readonly EmissionData m_Emission = new EmissionData();
        internal readonly VelocityData m_Velocity = new VelocityData();
        internal readonly CollisionData m_Collision = new CollisionData();

        public struct MainModule
        {
            internal ParticleSystem m_ParticleSystem;
            internal MainModule(ParticleSystem ps) { m_ParticleSystem = ps; }
            MainData D => m_ParticleSystem.m_Main;
            public bool playOnAwake { get => D.playOnAwake; set => D.playOnAwake = value; }
            public MinMaxCurve startLifetime { get => D.startLifetime; set => D.startLifetime = value; }
            public MinMaxCurve startSpeed { get => D.startSpeed; set => D.startSpeed = value; }
            public MinMaxCurve startSize { get => D.startSize; set => D.startSize = value; }
            public MinMaxGradient startColor { get => D.startColor; set => D.startColor = value; }
            public MinMaxCurve gravityModifier { get => D.gravityModifier; set => D.gravityModifier = value; }
            public int maxParticles { get => D.maxParticles; set => D.maxParticles = value; }
        }

        public struct EmissionModule
        {
            internal ParticleSystem m_ParticleSystem;
            internal EmissionModule(ParticleSystem ps) { m_ParticleSystem = ps; }
            EmissionData D => m_ParticleSystem.m_Emission;
            public MinMaxCurve rateOverTime { get => D.rateOverTime; set => D.rateOverTime = value; }
        }

        public struct VelocityOverLifetimeModule
        {
            internal ParticleSystem m_ParticleSystem;
            internal VelocityOverLifetimeModule(ParticleSystem ps) { m_ParticleSystem = ps; }
            VelocityData D => m_ParticleSystem.m_Velocity;
            public bool enabled { get => D.enabled; set => D.enabled = value; }
            public MinMaxCurve z { get => D.z; set => D.z = value; }
        }

        public struct CollisionModule
        {
            internal ParticleSystem m_ParticleSystem;
            internal CollisionModule(ParticleSystem ps) { m_ParticleSystem = ps; }
            CollisionData D => m_ParticleSystem.m_Collision;
            public bool enabled { get => D.enabled; set => D.enabled = value; }
            public ParticleSystemCollisionQuality quality { get => D.quality; set => D.quality = value; }
            public float radiusScale { get => D.radiusScale; set => D.radiusScale = value; }
            public LayerMask collidesWith { get => D.collidesWith; set => D.collidesWith = value; }
            public bool sendCollisionMessages { get => D.sendCollisionMessages; set => D.sendCollisionMessages = value; }
        }

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(this);
        public CollisionModule collision => new CollisionModule(this);

        // ---- state ----
        // run state: not copied by Instantiate (a copy starts stopped; nothing plays on its own, Play() starts it)
        [NonSerialized] bool m_Playing, m_Emitting;
        [NonSerialized] float m_Time, m_EmitAccumulator;
        [NonSerialized] readonly List<float> m_Deaths = new List<float>();   // death time of each live particle (system time)
        [NonSerialized] int m_PendingEmits;
        [NonSerialized] internal readonly List<ParticleCollisionEvent> m_CollisionEvents = new List<ParticleCollisionEvent>();

        public bool isPlaying => m_Playing;
        public bool isEmitting => m_Playing && m_Emitting;

        // Play and Stop act on the system and its children (as Unity's default withChildren).
        IEnumerable<ParticleSystem> Family()
        {
            if (gameObject == null) return new[] { this };
            return gameObject.GetComponentsInChildren<ParticleSystem>(true);
        }

        public void Play()
        {
            foreach (ParticleSystem ps in Family())
            {
                if (!ps.m_Playing) { ps.m_Time = 0f; ps.m_EmitAccumulator = 0f; }
                ps.m_Playing = true; ps.m_Emitting = true;
                s_Active.Add(ps);
            }
        }
        // Stops emitting; live particles run to the end of their lifetime.
        public void Stop()
        {
            foreach (ParticleSystem ps in Family()) { ps.m_Playing = false; ps.m_Emitting = false; }
        }

        public void Emit(int count)
        {
            if (count <= 0) return;
            AddParticles(count, m_Main.startLifetime.Evaluate(UnityEngine.Random.value));
            m_PendingEmits += count;
            s_Active.Add(this);
        }
        public void Emit(EmitParams emitParams, int count)
        {
            if (count <= 0) return;
            AddParticles(count, emitParams.HasLifetime ? emitParams.startLifetime : m_Main.startLifetime.Evaluate(UnityEngine.Random.value));
            m_PendingEmits += count;
            s_Active.Add(this);
        }

        void AddParticles(int count, float lifetime)
        {
            for (int i = 0; i < count && m_Deaths.Count < m_Main.maxParticles; i++) m_Deaths.Add(m_Time + Math.Max(0f, lifetime));
        }

        // Advances the system's clock: emission by rate, particles dying at the end of their lifetime.
        void Advance(float dt)
        {
            if (dt <= 0f) return;
            if (m_Playing && m_Emitting)
            {
                m_EmitAccumulator += m_Emission.rateOverTime.Evaluate(UnityEngine.Random.value) * dt;
                int n = (int)m_EmitAccumulator;
                if (n > 0) { m_EmitAccumulator -= n; AddParticles(n, m_Main.startLifetime.Evaluate(UnityEngine.Random.value)); }
            }
            m_Time += dt;
            m_Deaths.RemoveAll(d => d <= m_Time);
        }

        // Direction and length of the ray that stands for this system's particles.
        void ParticleRay(out Vector3 origin, out Vector3 direction, out float range, out float speed)
        {
            Transform t = transform;
            origin = t.position;
            Vector3 v = t.rotation * new Vector3(0f, 0f, m_Main.startSpeed.Evaluate(0.5f));
            if (m_Velocity.enabled) v += t.rotation * new Vector3(0f, 0f, m_Velocity.z.Evaluate(0.5f));
            speed = v.magnitude;
            float lifetime = m_Main.startLifetime.Evaluate(0.5f);
            direction = speed > 1e-5f ? v / speed : t.forward;
            range = speed > 1e-5f && lifetime > 0f ? speed * lifetime : 10f;
        }

        internal static bool HitBelongsTo(ParticleCollisionEvent e, GameObject go)
        {
            if (go == null || e.m_ColliderComponent == null) return false;
            if (e.m_ColliderComponent.gameObject == go) return true;
            Collider c = e.m_ColliderComponent as Collider;
            Rigidbody rb = c != null ? c.attachedRigidbody : null;
            return rb != null && rb.gameObject == go;
        }

        // ---- physics step (called by EngineLoop after each physics step) ----
        static readonly HashSet<ParticleSystem> s_Active = new HashSet<ParticleSystem>();
        static ParticleSystem() { EngineLoop.Resetting += () => s_Active.Clear(); }

        public static void PhysicsStepStandIn()
        {
            // Particles advance by the fixed step here, unlike Unity, which updates them once per
            // frame by Time.deltaTime.
            float dt = Time.fixedDeltaTime;
            foreach (ParticleSystem ps in new List<ParticleSystem>(s_Active))
            {
                if (ps == null) { s_Active.Remove(ps); continue; }
                if (ps.gameObject == null || !ps.gameObject.activeInHierarchy) continue;
                ps.Advance(dt);
                bool emitting = ps.isEmitting || ps.m_PendingEmits > 0;
                ps.m_PendingEmits = 0;
                ps.m_CollisionEvents.Clear();
                if (emitting && ps.m_Collision.enabled && ps.m_Collision.sendCollisionMessages) ps.CastCollision();
                if (!ps.m_Playing && ps.m_Deaths.Count == 0) s_Active.Remove(ps);
            }
        }

        void CastCollision()
        {
            ParticleRay(out Vector3 origin, out Vector3 direction, out float range, out float speed);
            if (!Physics.Raycast(origin, direction, out RaycastHit hit, range, m_Collision.collidesWith, QueryTriggerInteraction.Ignore)) return;
            Collider c = hit.collider;
            if (c == null) return;
            m_CollisionEvents.Add(new ParticleCollisionEvent { m_Intersection = hit.point, m_ColliderComponent = c });
            GameObject self = gameObject, other = c.gameObject;
            if (other.activeInHierarchy) Messages.Send(other, "OnParticleCollision", self, false);
            if (this != null && self != null && other != null && self.activeInHierarchy) Messages.Send(self, "OnParticleCollision", other, false);
        }
    }
}
