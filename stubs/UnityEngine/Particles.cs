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
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
    public enum ParticleSystemScalingMode { Hierarchy = 0, Local = 1, Shape = 2 }
    public enum ParticleSystemCollisionQuality { High = 0, Medium = 1, Low = 2 }
    public enum ParticleSystemCollisionType { Planes = 0, World = 1 }
    public enum ParticleSystemCollisionMode { Collision3D = 0, Collision2D = 1 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemStopAction { None = 0, Disable = 1, Destroy = 2, Callback = 3 }
    public enum ParticleSystemEmitterVelocityMode { Transform = 0, Rigidbody = 1 }
    public enum ParticleSystemRenderMode { Billboard = 0, Stretch = 1, HorizontalBillboard = 2, VerticalBillboard = 3, Mesh = 4, None = 5 }
    public enum ParticleSystemShapeType
    {
        Sphere = 0, Hemisphere = 2, Cone = 4, Box = 5, Mesh = 6, ConeVolume = 8, Circle = 10, SingleSidedEdge = 12,
        MeshRenderer = 13, SkinnedMeshRenderer = 14, BoxShell = 15, BoxEdge = 16, Donut = 17, Rectangle = 18, Sprite = 19, SpriteRenderer = 20
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
        public float lengthScale { get; set; } = 2f;
        public float velocityScale { get; set; }
        public float cameraVelocityScale { get; set; }
        public float minParticleSize { get; set; }
        public float maxParticleSize { get; set; } = 0.5f;
        public Mesh mesh { get; set; }
        public Material trailMaterial { get; set; }
    }

    public struct ParticleCollisionEvent
    {
        internal Vector3 m_Intersection, m_Normal, m_Velocity;
        internal Component m_ColliderComponent;
        public Vector3 intersection => m_Intersection;
        public Vector3 normal => m_Normal;
        public Vector3 velocity => m_Velocity;
        public Component colliderComponent => m_ColliderComponent;
        [Obsolete] public Component collider => m_ColliderComponent;
    }

    public static class ParticlePhysicsExtensions
    {
        public static int GetSafeCollisionEventSize(this ParticleSystem ps) => ps.m_CollisionEvents.Count;
        public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, List<ParticleCollisionEvent> collisionEvents)
        {
            collisionEvents.Clear();
            foreach (ParticleCollisionEvent e in ps.m_CollisionEvents)
                if (ParticleSystem.HitBelongsTo(e, go)) collisionEvents.Add(e);
            return collisionEvents.Count;
        }
        public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, ParticleCollisionEvent[] collisionEvents)
        {
            int n = 0;
            foreach (ParticleCollisionEvent e in ps.m_CollisionEvents)
                if (n < collisionEvents.Length && ParticleSystem.HitBelongsTo(e, go)) collisionEvents[n++] = e;
            return n;
        }
    }

    public sealed class ParticleSystem : Component
    {
        // ---- value types ----
        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] ParticleSystemCurveMode m_Mode;
            [SerializeField] float m_CurveMultiplier, m_ConstantMin, m_ConstantMax;
            [SerializeField] AnimationCurve m_CurveMin, m_CurveMax;

            public MinMaxCurve(float constant) { m_Mode = ParticleSystemCurveMode.Constant; m_CurveMultiplier = 0f; m_ConstantMin = 0f; m_ConstantMax = constant; m_CurveMin = null; m_CurveMax = null; }
            public MinMaxCurve(float min, float max) : this(max) { m_Mode = ParticleSystemCurveMode.TwoConstants; m_ConstantMin = min; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) : this(0f) { m_Mode = ParticleSystemCurveMode.Curve; m_CurveMultiplier = multiplier; m_CurveMax = curve; }
            public MinMaxCurve(float multiplier, AnimationCurve min, AnimationCurve max) : this(0f) { m_Mode = ParticleSystemCurveMode.TwoCurves; m_CurveMultiplier = multiplier; m_CurveMin = min; m_CurveMax = max; }

            public ParticleSystemCurveMode mode { get => m_Mode; set => m_Mode = value; }
            public float curveMultiplier { get => m_CurveMultiplier; set => m_CurveMultiplier = value; }
            public float constant { get => m_ConstantMax; set => m_ConstantMax = value; }
            public float constantMin { get => m_ConstantMin; set => m_ConstantMin = value; }
            public float constantMax { get => m_ConstantMax; set => m_ConstantMax = value; }
            public AnimationCurve curve { get => m_CurveMax; set => m_CurveMax = value; }
            public AnimationCurve curveMin { get => m_CurveMin; set => m_CurveMin = value; }
            public AnimationCurve curveMax { get => m_CurveMax; set => m_CurveMax = value; }

            public float Evaluate(float time) => Evaluate(time, 1f);
            public float Evaluate(float time, float lerpFactor)
            {
                switch (m_Mode)
                {
                    case ParticleSystemCurveMode.Constant: return m_ConstantMax;
                    case ParticleSystemCurveMode.TwoConstants: return Mathf.Lerp(m_ConstantMin, m_ConstantMax, lerpFactor);
                    case ParticleSystemCurveMode.Curve: return (m_CurveMax != null ? m_CurveMax.Evaluate(time) : 0f) * m_CurveMultiplier;
                    default:
                        return Mathf.Lerp(m_CurveMin != null ? m_CurveMin.Evaluate(time) : 0f, m_CurveMax != null ? m_CurveMax.Evaluate(time) : 0f, lerpFactor) * m_CurveMultiplier;
                }
            }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        [Serializable]
        public struct MinMaxGradient
        {
            [SerializeField] ParticleSystemGradientMode m_Mode;
            [SerializeField] Gradient m_GradientMin, m_GradientMax;
            [SerializeField] Color m_ColorMin, m_ColorMax;

            public MinMaxGradient(Color color) { m_Mode = ParticleSystemGradientMode.Color; m_GradientMin = null; m_GradientMax = null; m_ColorMin = Color.black; m_ColorMax = color; }
            public MinMaxGradient(Color min, Color max) : this(max) { m_Mode = ParticleSystemGradientMode.TwoColors; m_ColorMin = min; }
            public MinMaxGradient(Gradient gradient) : this(Color.white) { m_Mode = ParticleSystemGradientMode.Gradient; m_GradientMax = gradient; }
            public MinMaxGradient(Gradient min, Gradient max) : this(Color.white) { m_Mode = ParticleSystemGradientMode.TwoGradients; m_GradientMin = min; m_GradientMax = max; }

            public ParticleSystemGradientMode mode { get => m_Mode; set => m_Mode = value; }
            public Color color { get => m_ColorMax; set => m_ColorMax = value; }
            public Color colorMin { get => m_ColorMin; set => m_ColorMin = value; }
            public Color colorMax { get => m_ColorMax; set => m_ColorMax = value; }
            public Gradient gradient { get => m_GradientMax; set => m_GradientMax = value; }
            public Gradient gradientMin { get => m_GradientMin; set => m_GradientMin = value; }
            public Gradient gradientMax { get => m_GradientMax; set => m_GradientMax = value; }

            public Color Evaluate(float time) => Evaluate(time, 1f);
            public Color Evaluate(float time, float lerpFactor)
            {
                switch (m_Mode)
                {
                    case ParticleSystemGradientMode.Color: return m_ColorMax;
                    case ParticleSystemGradientMode.TwoColors: return Color.Lerp(m_ColorMin, m_ColorMax, lerpFactor);
                    case ParticleSystemGradientMode.TwoGradients:
                        return Color.Lerp(m_GradientMin != null ? m_GradientMin.Evaluate(time) : Color.white, m_GradientMax != null ? m_GradientMax.Evaluate(time) : Color.white, lerpFactor);
                    default: return m_GradientMax != null ? m_GradientMax.Evaluate(m_Mode == ParticleSystemGradientMode.RandomColor ? lerpFactor : time) : Color.white;
                }
            }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }

        public struct Burst
        {
            public float time { get; set; }
            public MinMaxCurve count { get; set; }
            public int cycleCount { get; set; }
            public float repeatInterval { get; set; }
            public Burst(float time, short count) { this.time = time; this.count = count; cycleCount = 1; repeatInterval = 0.01f; }
            public Burst(float time, MinMaxCurve count) { this.time = time; this.count = count; cycleCount = 1; repeatInterval = 0.01f; }
        }

        public struct EmitParams
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startLifetime { get; set; }
            public float startSize { get; set; }
            public Vector3 startSize3D { get; set; }
            public Color32 startColor { get; set; }
            public float rotation { get; set; }
            public Vector3 rotation3D { get; set; }
            public Vector3 axisOfRotation { get; set; }
            public float angularVelocity { get; set; }
            public uint randomSeed { get; set; }
            public bool applyShapeToPosition { get; set; }
            internal bool HasLifetime => startLifetime > 0f;
            public void ResetPosition() => position = Vector3.zero;
            public void ResetVelocity() => velocity = Vector3.zero;
            public void ResetStartLifetime() => startLifetime = 0f;
            public void ResetStartSize() => startSize = 0f;
            public void ResetStartColor() => startColor = default;
        }

        // ---- module data (held by the system; the module structs write through to it) ----
        internal sealed class MainData
        {
            public float duration = 5f, startDelayMultiplier = 1f, simulationSpeed = 1f, gravityModifierMultiplier = 1f, flipRotation;
            public bool loop = true, prewarm, playOnAwake = true, startSize3D, startRotation3D, useUnscaledTime;
            public MinMaxCurve startDelay = 0f, startLifetime = 5f, startSpeed = 5f, startSize = 1f, startRotation = 0f, gravityModifier = 0f;
            public MinMaxCurve startSizeX = 1f, startSizeY = 1f, startSizeZ = 1f, startRotationX = 0f, startRotationY = 0f, startRotationZ = 0f;
            public MinMaxGradient startColor = Color.white;
            public ParticleSystemSimulationSpace simulationSpace = ParticleSystemSimulationSpace.Local;
            public Transform customSimulationSpace;
            public ParticleSystemScalingMode scalingMode = ParticleSystemScalingMode.Local;
            public int maxParticles = 1000;
            public ParticleSystemEmitterVelocityMode emitterVelocityMode;
            public ParticleSystemStopAction stopAction;
        }
        internal sealed class EmissionData { public bool enabled = true; public MinMaxCurve rateOverTime = 10f, rateOverDistance = 0f; public Burst[] bursts = new Burst[0]; }
        internal sealed class ShapeData
        {
            public bool enabled = true, alignToDirection;
            public ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;
            public float angle = 25f, radius = 1f, radiusThickness = 1f, arc = 360f, length = 5f, randomDirectionAmount, sphericalDirectionAmount, randomPositionAmount;
            public Vector3 position, rotation, scale = Vector3.one, boxThickness;
            public Mesh mesh; public MeshRenderer meshRenderer; public SkinnedMeshRenderer skinnedMeshRenderer; public Sprite sprite; public SpriteRenderer spriteRenderer;
        }
        internal sealed class XyzData
        {
            public bool enabled;
            public MinMaxCurve x = 0f, y = 0f, z = 0f, speedModifier = 1f, orbitalX = 0f, orbitalY = 0f, orbitalZ = 0f, radial = 0f;
            public ParticleSystemSimulationSpace space = ParticleSystemSimulationSpace.Local;
            public bool randomized;
        }
        internal sealed class LimitData { public bool enabled, separateAxes; public MinMaxCurve limit = 1f, limitX = 1f, limitY = 1f, limitZ = 1f, drag = 0f; public float dampen = 1f; }
        internal sealed class ColorData { public bool enabled; public MinMaxGradient color = new Gradient(); }
        internal sealed class SizeData { public bool enabled, separateAxes; public MinMaxCurve size = new MinMaxCurve(1f, AnimationCurve.Linear(0f, 1f, 1f, 1f)), x = 1f, y = 1f, z = 1f; }
        internal sealed class RotationData { public bool enabled, separateAxes; public MinMaxCurve x = 0f, y = 0f, z = 0.7853982f; }
        internal sealed class NoiseData
        {
            public bool enabled, separateAxes, damping = true;
            public MinMaxCurve strength = 1f, strengthX = 1f, strengthY = 1f, strengthZ = 1f, scrollSpeed = 0f, positionAmount = 1f, rotationAmount = 0f, sizeAmount = 0f;
            public float frequency = 0.5f; public int octaveCount = 1; public ParticleSystemNoiseQuality quality = ParticleSystemNoiseQuality.High;
        }
        internal sealed class CollisionData
        {
            public bool enabled, enableDynamicColliders = true, sendCollisionMessages;
            public ParticleSystemCollisionType type = ParticleSystemCollisionType.Planes;
            public ParticleSystemCollisionMode mode;
            public ParticleSystemCollisionQuality quality;
            public MinMaxCurve dampen = 0f, bounce = 1f, lifetimeLoss = 0f;
            public float minKillSpeed, maxKillSpeed = 10000f, radiusScale = 1f, voxelSize = 0.5f, colliderForce;
            public LayerMask collidesWith = -1;
            public int maxCollisionShapes = 256;
        }
        internal sealed class TrailData { public bool enabled; public float ratio = 1f, minVertexDistance = 0.2f; public MinMaxCurve lifetime = 1f, widthOverTrail = 1f; public MinMaxGradient colorOverLifetime = Color.white, colorOverTrail = Color.white; }

        internal readonly MainData m_Main = new MainData();
        internal readonly EmissionData m_Emission = new EmissionData();
        internal readonly ShapeData m_Shape = new ShapeData();
        internal readonly XyzData m_Velocity = new XyzData(), m_Force = new XyzData(), m_Inherit = new XyzData();
        internal readonly LimitData m_Limit = new LimitData();
        internal readonly ColorData m_Color = new ColorData(), m_ColorBySpeed = new ColorData();
        internal readonly SizeData m_Size = new SizeData();
        internal readonly RotationData m_Rotation = new RotationData();
        internal readonly NoiseData m_Noise = new NoiseData();
        internal readonly CollisionData m_Collision = new CollisionData();
        internal readonly TrailData m_Trails = new TrailData();

        public struct MainModule
        {
            internal ParticleSystem m_ParticleSystem;
            internal MainModule(ParticleSystem ps) { m_ParticleSystem = ps; }
            MainData D => m_ParticleSystem.m_Main;
            public float duration { get => D.duration; set => D.duration = value; }
            public bool loop { get => D.loop; set => D.loop = value; }
            public bool prewarm { get => D.prewarm; set => D.prewarm = value; }
            public bool playOnAwake { get => D.playOnAwake; set => D.playOnAwake = value; }
            public MinMaxCurve startDelay { get => D.startDelay; set => D.startDelay = value; }
            public float startDelayMultiplier { get => D.startDelayMultiplier; set => D.startDelayMultiplier = value; }
            public MinMaxCurve startLifetime { get => D.startLifetime; set => D.startLifetime = value; }
            public float startLifetimeMultiplier { get => D.startLifetime.constant; set { var c = D.startLifetime; c.constant = value; D.startLifetime = c; } }
            public MinMaxCurve startSpeed { get => D.startSpeed; set => D.startSpeed = value; }
            public float startSpeedMultiplier { get => D.startSpeed.constant; set { var c = D.startSpeed; c.constant = value; D.startSpeed = c; } }
            public bool startSize3D { get => D.startSize3D; set => D.startSize3D = value; }
            public MinMaxCurve startSize { get => D.startSize; set => D.startSize = value; }
            public float startSizeMultiplier { get => D.startSize.constant; set { var c = D.startSize; c.constant = value; D.startSize = c; } }
            public MinMaxCurve startSizeX { get => D.startSizeX; set => D.startSizeX = value; }
            public MinMaxCurve startSizeY { get => D.startSizeY; set => D.startSizeY = value; }
            public MinMaxCurve startSizeZ { get => D.startSizeZ; set => D.startSizeZ = value; }
            public bool startRotation3D { get => D.startRotation3D; set => D.startRotation3D = value; }
            public MinMaxCurve startRotation { get => D.startRotation; set => D.startRotation = value; }
            public MinMaxCurve startRotationX { get => D.startRotationX; set => D.startRotationX = value; }
            public MinMaxCurve startRotationY { get => D.startRotationY; set => D.startRotationY = value; }
            public MinMaxCurve startRotationZ { get => D.startRotationZ; set => D.startRotationZ = value; }
            public float flipRotation { get => D.flipRotation; set => D.flipRotation = value; }
            public MinMaxGradient startColor { get => D.startColor; set => D.startColor = value; }
            public MinMaxCurve gravityModifier { get => D.gravityModifier; set => D.gravityModifier = value; }
            public float gravityModifierMultiplier { get => D.gravityModifierMultiplier; set => D.gravityModifierMultiplier = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => D.simulationSpace; set => D.simulationSpace = value; }
            public Transform customSimulationSpace { get => D.customSimulationSpace; set => D.customSimulationSpace = value; }
            public float simulationSpeed { get => D.simulationSpeed; set => D.simulationSpeed = value; }
            public bool useUnscaledTime { get => D.useUnscaledTime; set => D.useUnscaledTime = value; }
            public ParticleSystemScalingMode scalingMode { get => D.scalingMode; set => D.scalingMode = value; }
            public int maxParticles { get => D.maxParticles; set => D.maxParticles = value; }
            public ParticleSystemEmitterVelocityMode emitterVelocityMode { get => D.emitterVelocityMode; set => D.emitterVelocityMode = value; }
            public ParticleSystemStopAction stopAction { get => D.stopAction; set => D.stopAction = value; }
        }

        public struct EmissionModule
        {
            internal ParticleSystem m_ParticleSystem;
            internal EmissionModule(ParticleSystem ps) { m_ParticleSystem = ps; }
            EmissionData D => m_ParticleSystem.m_Emission;
            public bool enabled { get => D.enabled; set => D.enabled = value; }
            public MinMaxCurve rateOverTime { get => D.rateOverTime; set => D.rateOverTime = value; }
            public float rateOverTimeMultiplier { get => D.rateOverTime.constant; set { var c = D.rateOverTime; c.constant = value; D.rateOverTime = c; } }
            public MinMaxCurve rateOverDistance { get => D.rateOverDistance; set => D.rateOverDistance = value; }
            public float rateOverDistanceMultiplier { get => D.rateOverDistance.constant; set { var c = D.rateOverDistance; c.constant = value; D.rateOverDistance = c; } }
            public int burstCount { get => D.bursts.Length; set => Array.Resize(ref D.bursts, Math.Max(0, value)); }
            public void SetBursts(Burst[] bursts) => D.bursts = (Burst[])bursts.Clone();
            public void SetBursts(Burst[] bursts, int size) { D.bursts = new Burst[size]; Array.Copy(bursts, D.bursts, Math.Min(size, bursts.Length)); }
            public int GetBursts(Burst[] bursts) { int n = Math.Min(bursts.Length, D.bursts.Length); Array.Copy(D.bursts, bursts, n); return n; }
            public Burst GetBurst(int index) => D.bursts[index];
            public void SetBurst(int index, Burst burst) => D.bursts[index] = burst;
        }

        public struct ShapeModule
        {
            internal ParticleSystem m_ParticleSystem;
            internal ShapeModule(ParticleSystem ps) { m_ParticleSystem = ps; }
            ShapeData D => m_ParticleSystem.m_Shape;
            public bool enabled { get => D.enabled; set => D.enabled = value; }
            public ParticleSystemShapeType shapeType { get => D.shapeType; set => D.shapeType = value; }
            public float angle { get => D.angle; set => D.angle = value; }
            public float radius { get => D.radius; set => D.radius = value; }
            public float radiusThickness { get => D.radiusThickness; set => D.radiusThickness = value; }
            public float arc { get => D.arc; set => D.arc = value; }
            public float length { get => D.length; set => D.length = value; }
            public Vector3 position { get => D.position; set => D.position = value; }
            public Vector3 rotation { get => D.rotation; set => D.rotation = value; }
            public Vector3 scale { get => D.scale; set => D.scale = value; }
            public Vector3 boxThickness { get => D.boxThickness; set => D.boxThickness = value; }
            public bool alignToDirection { get => D.alignToDirection; set => D.alignToDirection = value; }
            public float randomDirectionAmount { get => D.randomDirectionAmount; set => D.randomDirectionAmount = value; }
            public float sphericalDirectionAmount { get => D.sphericalDirectionAmount; set => D.sphericalDirectionAmount = value; }
            public float randomPositionAmount { get => D.randomPositionAmount; set => D.randomPositionAmount = value; }
            public Mesh mesh { get => D.mesh; set => D.mesh = value; }
            public MeshRenderer meshRenderer { get => D.meshRenderer; set => D.meshRenderer = value; }
            public SkinnedMeshRenderer skinnedMeshRenderer { get => D.skinnedMeshRenderer; set => D.skinnedMeshRenderer = value; }
            public Sprite sprite { get => D.sprite; set => D.sprite = value; }
            public SpriteRenderer spriteRenderer { get => D.spriteRenderer; set => D.spriteRenderer = value; }
        }

        public struct VelocityOverLifetimeModule
        {
            internal ParticleSystem m_ParticleSystem;
            internal VelocityOverLifetimeModule(ParticleSystem ps) { m_ParticleSystem = ps; }
            XyzData D => m_ParticleSystem.m_Velocity;
            public bool enabled { get => D.enabled; set => D.enabled = value; }
            public MinMaxCurve x { get => D.x; set => D.x = value; }
            public MinMaxCurve y { get => D.y; set => D.y = value; }
            public MinMaxCurve z { get => D.z; set => D.z = value; }
            public float xMultiplier { get => D.x.constant; set { var c = D.x; c.constant = value; D.x = c; } }
            public float yMultiplier { get => D.y.constant; set { var c = D.y; c.constant = value; D.y = c; } }
            public float zMultiplier { get => D.z.constant; set { var c = D.z; c.constant = value; D.z = c; } }
            public MinMaxCurve orbitalX { get => D.orbitalX; set => D.orbitalX = value; }
            public MinMaxCurve orbitalY { get => D.orbitalY; set => D.orbitalY = value; }
            public MinMaxCurve orbitalZ { get => D.orbitalZ; set => D.orbitalZ = value; }
            public MinMaxCurve radial { get => D.radial; set => D.radial = value; }
            public MinMaxCurve speedModifier { get => D.speedModifier; set => D.speedModifier = value; }
            public ParticleSystemSimulationSpace space { get => D.space; set => D.space = value; }
        }

        public struct ForceOverLifetimeModule
        {
            internal ParticleSystem m_ParticleSystem;
            internal ForceOverLifetimeModule(ParticleSystem ps) { m_ParticleSystem = ps; }
            XyzData D => m_ParticleSystem.m_Force;
            public bool enabled { get => D.enabled; set => D.enabled = value; }
            public MinMaxCurve x { get => D.x; set => D.x = value; }
            public MinMaxCurve y { get => D.y; set => D.y = value; }
            public MinMaxCurve z { get => D.z; set => D.z = value; }
            public ParticleSystemSimulationSpace space { get => D.space; set => D.space = value; }
            public bool randomized { get => D.randomized; set => D.randomized = value; }
        }

        public struct InheritVelocityModule
        {
            internal ParticleSystem m_ParticleSystem;
            internal InheritVelocityModule(ParticleSystem ps) { m_ParticleSystem = ps; }
            XyzData D => m_ParticleSystem.m_Inherit;
            public bool enabled { get => D.enabled; set => D.enabled = value; }
            public MinMaxCurve curve { get => D.x; set => D.x = value; }
            public float curveMultiplier { get => D.x.constant; set { var c = D.x; c.constant = value; D.x = c; } }
        }

        public struct LimitVelocityOverLifetimeModule
        {
            internal ParticleSystem m_ParticleSystem;
            internal LimitVelocityOverLifetimeModule(ParticleSystem ps) { m_ParticleSystem = ps; }
            LimitData D => m_ParticleSystem.m_Limit;
            public bool enabled { get => D.enabled; set => D.enabled = value; }
            public bool separateAxes { get => D.separateAxes; set => D.separateAxes = value; }
            public MinMaxCurve limit { get => D.limit; set => D.limit = value; }
            public MinMaxCurve limitX { get => D.limitX; set => D.limitX = value; }
            public MinMaxCurve limitY { get => D.limitY; set => D.limitY = value; }
            public MinMaxCurve limitZ { get => D.limitZ; set => D.limitZ = value; }
            public MinMaxCurve drag { get => D.drag; set => D.drag = value; }
            public float dampen { get => D.dampen; set => D.dampen = value; }
        }

        public struct ColorOverLifetimeModule
        {
            internal ParticleSystem m_ParticleSystem;
            internal ColorOverLifetimeModule(ParticleSystem ps) { m_ParticleSystem = ps; }
            ColorData D => m_ParticleSystem.m_Color;
            public bool enabled { get => D.enabled; set => D.enabled = value; }
            public MinMaxGradient color { get => D.color; set => D.color = value; }
        }

        public struct ColorBySpeedModule
        {
            internal ParticleSystem m_ParticleSystem;
            internal ColorBySpeedModule(ParticleSystem ps) { m_ParticleSystem = ps; }
            ColorData D => m_ParticleSystem.m_ColorBySpeed;
            public bool enabled { get => D.enabled; set => D.enabled = value; }
            public MinMaxGradient color { get => D.color; set => D.color = value; }
        }

        public struct SizeOverLifetimeModule
        {
            internal ParticleSystem m_ParticleSystem;
            internal SizeOverLifetimeModule(ParticleSystem ps) { m_ParticleSystem = ps; }
            SizeData D => m_ParticleSystem.m_Size;
            public bool enabled { get => D.enabled; set => D.enabled = value; }
            public bool separateAxes { get => D.separateAxes; set => D.separateAxes = value; }
            public MinMaxCurve size { get => D.size; set => D.size = value; }
            public float sizeMultiplier { get => D.size.curveMultiplier; set { var c = D.size; c.curveMultiplier = value; D.size = c; } }
            public MinMaxCurve x { get => D.x; set => D.x = value; }
            public MinMaxCurve y { get => D.y; set => D.y = value; }
            public MinMaxCurve z { get => D.z; set => D.z = value; }
        }

        public struct RotationOverLifetimeModule
        {
            internal ParticleSystem m_ParticleSystem;
            internal RotationOverLifetimeModule(ParticleSystem ps) { m_ParticleSystem = ps; }
            RotationData D => m_ParticleSystem.m_Rotation;
            public bool enabled { get => D.enabled; set => D.enabled = value; }
            public bool separateAxes { get => D.separateAxes; set => D.separateAxes = value; }
            public MinMaxCurve x { get => D.x; set => D.x = value; }
            public MinMaxCurve y { get => D.y; set => D.y = value; }
            public MinMaxCurve z { get => D.z; set => D.z = value; }
        }

        public struct NoiseModule
        {
            internal ParticleSystem m_ParticleSystem;
            internal NoiseModule(ParticleSystem ps) { m_ParticleSystem = ps; }
            NoiseData D => m_ParticleSystem.m_Noise;
            public bool enabled { get => D.enabled; set => D.enabled = value; }
            public bool separateAxes { get => D.separateAxes; set => D.separateAxes = value; }
            public MinMaxCurve strength { get => D.strength; set => D.strength = value; }
            public float strengthMultiplier { get => D.strength.constant; set { var c = D.strength; c.constant = value; D.strength = c; } }
            public MinMaxCurve strengthX { get => D.strengthX; set => D.strengthX = value; }
            public MinMaxCurve strengthY { get => D.strengthY; set => D.strengthY = value; }
            public MinMaxCurve strengthZ { get => D.strengthZ; set => D.strengthZ = value; }
            public float frequency { get => D.frequency; set => D.frequency = value; }
            public bool damping { get => D.damping; set => D.damping = value; }
            public int octaveCount { get => D.octaveCount; set => D.octaveCount = value; }
            public MinMaxCurve scrollSpeed { get => D.scrollSpeed; set => D.scrollSpeed = value; }
            public ParticleSystemNoiseQuality quality { get => D.quality; set => D.quality = value; }
            public MinMaxCurve positionAmount { get => D.positionAmount; set => D.positionAmount = value; }
            public MinMaxCurve rotationAmount { get => D.rotationAmount; set => D.rotationAmount = value; }
            public MinMaxCurve sizeAmount { get => D.sizeAmount; set => D.sizeAmount = value; }
        }

        public struct CollisionModule
        {
            internal ParticleSystem m_ParticleSystem;
            internal CollisionModule(ParticleSystem ps) { m_ParticleSystem = ps; }
            CollisionData D => m_ParticleSystem.m_Collision;
            public bool enabled { get => D.enabled; set => D.enabled = value; }
            public ParticleSystemCollisionType type { get => D.type; set => D.type = value; }
            public ParticleSystemCollisionMode mode { get => D.mode; set => D.mode = value; }
            public ParticleSystemCollisionQuality quality { get => D.quality; set => D.quality = value; }
            public MinMaxCurve dampen { get => D.dampen; set => D.dampen = value; }
            public MinMaxCurve bounce { get => D.bounce; set => D.bounce = value; }
            public MinMaxCurve lifetimeLoss { get => D.lifetimeLoss; set => D.lifetimeLoss = value; }
            public float minKillSpeed { get => D.minKillSpeed; set => D.minKillSpeed = value; }
            public float maxKillSpeed { get => D.maxKillSpeed; set => D.maxKillSpeed = value; }
            public float radiusScale { get => D.radiusScale; set => D.radiusScale = value; }
            public float voxelSize { get => D.voxelSize; set => D.voxelSize = value; }
            public float colliderForce { get => D.colliderForce; set => D.colliderForce = value; }
            public LayerMask collidesWith { get => D.collidesWith; set => D.collidesWith = value; }
            public bool enableDynamicColliders { get => D.enableDynamicColliders; set => D.enableDynamicColliders = value; }
            public int maxCollisionShapes { get => D.maxCollisionShapes; set => D.maxCollisionShapes = value; }
            public bool sendCollisionMessages { get => D.sendCollisionMessages; set => D.sendCollisionMessages = value; }
        }

        public struct TrailModule
        {
            internal ParticleSystem m_ParticleSystem;
            internal TrailModule(ParticleSystem ps) { m_ParticleSystem = ps; }
            TrailData D => m_ParticleSystem.m_Trails;
            public bool enabled { get => D.enabled; set => D.enabled = value; }
            public float ratio { get => D.ratio; set => D.ratio = value; }
            public MinMaxCurve lifetime { get => D.lifetime; set => D.lifetime = value; }
            public float minVertexDistance { get => D.minVertexDistance; set => D.minVertexDistance = value; }
            public MinMaxCurve widthOverTrail { get => D.widthOverTrail; set => D.widthOverTrail = value; }
            public MinMaxGradient colorOverLifetime { get => D.colorOverLifetime; set => D.colorOverLifetime = value; }
            public MinMaxGradient colorOverTrail { get => D.colorOverTrail; set => D.colorOverTrail = value; }
        }

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(this);
        public ForceOverLifetimeModule forceOverLifetime => new ForceOverLifetimeModule(this);
        public InheritVelocityModule inheritVelocity => new InheritVelocityModule(this);
        public LimitVelocityOverLifetimeModule limitVelocityOverLifetime => new LimitVelocityOverLifetimeModule(this);
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);
        public ColorBySpeedModule colorBySpeed => new ColorBySpeedModule(this);
        public SizeOverLifetimeModule sizeOverLifetime => new SizeOverLifetimeModule(this);
        public RotationOverLifetimeModule rotationOverLifetime => new RotationOverLifetimeModule(this);
        public NoiseModule noise => new NoiseModule(this);
        public CollisionModule collision => new CollisionModule(this);
        public TrailModule trails => new TrailModule(this);

        // ---- state ----
        // run state: not copied by Instantiate (a copy starts stopped; nothing plays on its own, Play() starts it)
        [NonSerialized] bool m_Playing, m_Paused, m_Emitting;
        [NonSerialized] float m_Time, m_EmitAccumulator;
        [NonSerialized] readonly List<float> m_Deaths = new List<float>();   // death time of each live particle (system time)
        [NonSerialized] int m_PendingEmits;
        [NonSerialized] internal readonly List<ParticleCollisionEvent> m_CollisionEvents = new List<ParticleCollisionEvent>();

        public bool isPlaying => m_Playing && !m_Paused;
        public bool isEmitting => m_Playing && !m_Paused && m_Emitting;
        public bool isPaused => m_Paused;
        public bool isStopped => !m_Playing && !m_Paused;
        public int particleCount => m_Deaths.Count;
        public float time { get => m_Time; set => m_Time = Math.Max(0f, value); }
        public uint randomSeed { get; set; }
        public bool useAutoRandomSeed { get; set; } = true;
        public bool IsAlive() => IsAlive(true);
        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem ps in Family(withChildren))
                if (ps.m_Playing || ps.m_Deaths.Count > 0) return true;
            return false;
        }

        IEnumerable<ParticleSystem> Family(bool withChildren)
        {
            if (!withChildren || gameObject == null) return new[] { this };
            return gameObject.GetComponentsInChildren<ParticleSystem>(true);
        }

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                if (!ps.m_Playing) { ps.m_Time = 0f; ps.m_EmitAccumulator = 0f; }
                ps.m_Playing = true; ps.m_Paused = false; ps.m_Emitting = true;
                s_Active.Add(ps);
            }
        }
        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                ps.m_Playing = false; ps.m_Paused = false; ps.m_Emitting = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps.m_Deaths.Clear();
            }
        }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren) { foreach (ParticleSystem ps in Family(withChildren)) if (ps.m_Playing) ps.m_Paused = true; }
        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { foreach (ParticleSystem ps in Family(withChildren)) ps.m_Deaths.Clear(); }
        public void Simulate(float t) => Simulate(t, true, true);
        public void Simulate(float t, bool withChildren) => Simulate(t, withChildren, true);
        public void Simulate(float t, bool withChildren, bool restart) => Simulate(t, withChildren, restart, true);
        public void Simulate(float t, bool withChildren, bool restart, bool fixedTimeStep)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                if (restart) { ps.m_Time = 0f; ps.m_Deaths.Clear(); }
                ps.m_Paused = true; ps.m_Playing = true;
                ps.Advance(t);
            }
        }

        public void Emit(int count)
        {
            if (count <= 0) return;
            AddParticles(count, m_Main.startLifetime.Evaluate(0f, UnityEngine.Random.value));
            m_PendingEmits += count;
            s_Active.Add(this);
        }
        public void Emit(EmitParams emitParams, int count)
        {
            if (count <= 0) return;
            AddParticles(count, emitParams.HasLifetime ? emitParams.startLifetime : m_Main.startLifetime.Evaluate(0f, UnityEngine.Random.value));
            m_PendingEmits += count;
            s_Active.Add(this);
        }

        void AddParticles(int count, float lifetime)
        {
            for (int i = 0; i < count && m_Deaths.Count < m_Main.maxParticles; i++) m_Deaths.Add(m_Time + Math.Max(0f, lifetime));
        }

        // Advances the system's clock: emission by rate, particles dying at the end of their lifetime, the end of a non-looping run.
        void Advance(float dt)
        {
            dt *= m_Main.simulationSpeed;
            if (dt <= 0f) return;
            if (m_Playing && !m_Paused && m_Emitting)
            {
                float t = m_Main.duration > 0f ? (m_Time % m_Main.duration) / m_Main.duration : 0f;
                if (m_Emission.enabled)
                {
                    m_EmitAccumulator += m_Emission.rateOverTime.Evaluate(t, UnityEngine.Random.value) * dt;
                    int n = (int)m_EmitAccumulator;
                    if (n > 0) { m_EmitAccumulator -= n; AddParticles(n, m_Main.startLifetime.Evaluate(t, UnityEngine.Random.value)); }
                }
            }
            if (!m_Paused) m_Time += dt;
            m_Deaths.RemoveAll(d => d <= m_Time);
            if (m_Playing && !m_Main.loop && m_Time >= m_Main.duration)
            {
                m_Emitting = false;
                if (m_Deaths.Count == 0) m_Playing = false;
            }
        }

        // Direction and length of the ray that stands for this system's particles.
        void ParticleRay(out Vector3 origin, out Vector3 direction, out float range, out float speed)
        {
            Transform t = transform;
            Quaternion rot = t.rotation * Quaternion.Euler(m_Shape.enabled ? m_Shape.rotation : Vector3.zero);
            origin = t.TransformPoint(m_Shape.enabled ? m_Shape.position : Vector3.zero);
            Vector3 v = rot * new Vector3(0f, 0f, m_Main.startSpeed.Evaluate(0f, 0.5f));
            if (m_Velocity.enabled)
            {
                var extra = new Vector3(m_Velocity.x.Evaluate(0f, 0.5f), m_Velocity.y.Evaluate(0f, 0.5f), m_Velocity.z.Evaluate(0f, 0.5f));
                v += m_Velocity.space == ParticleSystemSimulationSpace.World ? extra : t.rotation * extra;
            }
            speed = v.magnitude;
            float lifetime = m_Main.startLifetime.Evaluate(0f, 0.5f);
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
            float dt = Time.fixedDeltaTime;
            foreach (ParticleSystem ps in new List<ParticleSystem>(s_Active))
            {
                if (ps == null) { s_Active.Remove(ps); continue; }
                if (ps.gameObject == null || !ps.gameObject.activeInHierarchy) continue;
                ps.Advance(dt);
                bool emitting = ps.isEmitting && ps.m_Emission.enabled || ps.m_PendingEmits > 0;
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
            m_CollisionEvents.Add(new ParticleCollisionEvent { m_Intersection = hit.point, m_Normal = hit.normal, m_Velocity = direction * speed, m_ColliderComponent = c });
            GameObject self = gameObject, other = c.gameObject;
            other.SendMessage("OnParticleCollision", self, SendMessageOptions.DontRequireReceiver);
            if (this != null && self != null && other != null) self.SendMessage("OnParticleCollision", other, SendMessageOptions.DontRequireReceiver);
        }
    }

    public enum ParticleSystemNoiseQuality { Low = 0, Medium = 1, High = 2 }
}
