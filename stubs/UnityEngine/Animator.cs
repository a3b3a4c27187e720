// Stand-in for the Unity engine: Animator, AnimatorStateInfo, RuntimeAnimatorController, Cloth (plain: they keep the values set on them; no state machine runs).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
        // The controller's layer names (what the editor's AnimatorController holds); index 0 is the base layer.
        public string[] layerNamesStandIn { get; set; } = { "Base Layer" };
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool isLooping { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal int m_FullPath, m_ShortName, m_Tag;
        internal float m_NormalizedTime, m_Length, m_Speed, m_SpeedMultiplier;
        internal bool m_Loop;

        public int fullPathHash => m_FullPath;
        public int shortNameHash => m_ShortName;
        [Obsolete] public int nameHash => m_FullPath;
        public int tagHash => m_Tag;
        public float normalizedTime => m_NormalizedTime;
        public float length => m_Length;
        public float speed => m_Speed;
        public float speedMultiplier => m_SpeedMultiplier;
        public bool loop => m_Loop;
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == m_FullPath || h == m_ShortName; }
        public bool IsTag(string tag) => Animator.StringToHash(tag) == m_Tag;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        readonly Dictionary<int, int> m_Ints = new Dictionary<int, int>();
        readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        readonly Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();
        readonly Dictionary<int, AnimatorStateInfo> m_States = new Dictionary<int, AnimatorStateInfo>();

        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool applyRootMotion { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public bool keepAnimatorControllerStateOnDisable { get; set; }
        public bool logWarnings { get; set; } = true;
        public bool fireEvents { get; set; } = true;
        public bool isInitialized => runtimeAnimatorController != null;
        public bool hasBoundPlayables => false;
        public Vector3 deltaPosition => Vector3.zero;
        public Quaternion deltaRotation => Quaternion.identity;

        static uint[] s_Crc;
        // Unity's hash of a state or parameter name: CRC-32 of its UTF-8 bytes.
        public static int StringToHash(string name)
        {
            if (s_Crc == null)
            {
                var t = new uint[256];
                for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[n] = c; }
                s_Crc = t;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? "")) crc = s_Crc[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return (int)(crc ^ 0xFFFFFFFFu);
        }

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => m_Bools[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => m_Bools.TryGetValue(id, out bool v) && v;
        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => m_Floats[id] = value;
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, value);
        public void SetFloat(int id, float value, float dampTime, float deltaTime) => SetFloat(id, value);
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => m_Floats.TryGetValue(id, out float v) ? v : 0f;
        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public void SetInteger(int id, int value) => m_Ints[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => m_Ints.TryGetValue(id, out int v) ? v : 0;
        // A trigger stays set until ResetTrigger (no state machine consumes it here).
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => m_Bools[id] = true;
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => m_Bools[id] = false;
        public bool IsParameterControlledByCurve(string name) => false;
        public bool IsParameterControlledByCurve(int id) => false;

        string[] Layers() => runtimeAnimatorController != null ? runtimeAnimatorController.layerNamesStandIn ?? new string[0] : new string[0];
        public int layerCount => Layers().Length;
        public int GetLayerIndex(string layerName) => Array.IndexOf(Layers(), layerName);
        public string GetLayerName(int layerIndex) { string[] l = Layers(); return layerIndex >= 0 && layerIndex < l.Length ? l[layerIndex] : null; }
        public float GetLayerWeight(int layerIndex) => m_LayerWeights.TryGetValue(layerIndex, out float w) ? w : (layerIndex == 0 ? 1f : 0f);
        public void SetLayerWeight(int layerIndex, float weight) => m_LayerWeights[layerIndex] = weight;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            int l = layer < 0 ? 0 : layer;
            m_States[l] = new AnimatorStateInfo
            {
                m_FullPath = stateNameHash, m_ShortName = stateNameHash, m_Length = 1f, m_Speed = 1f, m_SpeedMultiplier = 1f,
                m_NormalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime
            };
        }
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = float.NegativeInfinity) => Play(stateName, layer, fixedTime);
        public void PlayInFixedTime(int stateNameHash, int layer = -1, float fixedTime = float.NegativeInfinity) => Play(stateNameHash, layer, fixedTime);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) => Play(stateName, layer, normalizedTimeOffset);
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) => Play(stateHashName, layer, normalizedTimeOffset);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) => Play(stateName, layer, fixedTimeOffset);
        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) => Play(stateHashName, layer, fixedTimeOffset);
        public bool HasState(int layerIndex, int stateID) => m_States.TryGetValue(layerIndex, out AnimatorStateInfo s) && s.m_FullPath == stateID;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => m_States.TryGetValue(layerIndex, out AnimatorStateInfo s) ? s : new AnimatorStateInfo { m_Length = 1f, m_Speed = 1f, m_SpeedMultiplier = 1f };
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;
        public bool IsInTransition(int layerIndex) => false;

        // Advances the played states' normalized time (Unity evaluates the state machine here).
        public void Update(float deltaTime)
        {
            foreach (int l in new List<int>(m_States.Keys))
            {
                AnimatorStateInfo s = m_States[l];
                s.m_NormalizedTime += deltaTime * speed * s.m_Speed / Math.Max(1e-6f, s.m_Length);
                m_States[l] = s;
            }
        }
        public void Rebind()
        {
            m_Floats.Clear(); m_Ints.Clear(); m_Bools.Clear(); m_States.Clear(); m_LayerWeights.Clear();
        }
        public void StopPlayback() { }
        public void StartPlayback() { }
    }

    [Serializable]
    public struct ClothSphereColliderPair
    {
        public SphereCollider first { get; set; }
        public SphereCollider second { get; set; }
        public ClothSphereColliderPair(SphereCollider a) { first = a; second = null; }
        public ClothSphereColliderPair(SphereCollider a, SphereCollider b) { first = a; second = b; }
    }

    public struct ClothSkinningCoefficient
    {
        public float maxDistance;
        public float collisionSphereDistance;
    }

    public sealed class Cloth : Component
    {
        public bool enabled { get; set; } = true;
        public Vector3 externalAcceleration { get; set; }
        public Vector3 randomAcceleration { get; set; }
        public float damping { get; set; }
        public float bendingStiffness { get; set; } = 1f;
        public float stretchingStiffness { get; set; } = 1f;
        public bool useGravity { get; set; } = true;
        public float friction { get; set; } = 0.5f;
        public float collisionMassScale { get; set; }
        public float worldVelocityScale { get; set; } = 0.5f;
        public float worldAccelerationScale { get; set; } = 1f;
        public float sleepThreshold { get; set; } = 0.1f;
        public bool useContinuousCollision { get; set; }
        public bool useVirtualParticles { get; set; }
        public bool enableContinuousCollision { get => useContinuousCollision; set => useContinuousCollision = value; }
        public CapsuleCollider[] capsuleColliders { get; set; } = new CapsuleCollider[0];
        public ClothSphereColliderPair[] sphereColliders { get; set; } = new ClothSphereColliderPair[0];
        public ClothSkinningCoefficient[] coefficients { get; set; } = new ClothSkinningCoefficient[0];
        public Vector3[] vertices => new Vector3[0];
        public Vector3[] normals => new Vector3[0];
        public void ClearTransformMotion() { }
        public void SetEnabledFading(bool enabled) => this.enabled = enabled;
        public void SetEnabledFading(bool enabled, float interpolationTime) => this.enabled = enabled;
    }
}
