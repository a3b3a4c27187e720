// Stand-in for the Unity engine: UnityEngine.SceneManagement (scenes built in code, registered by build index) and AsyncOperation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal float m_Progress;
        internal bool m_IsDone;
        bool m_Allow = true;
        internal Action m_Run;      // does the work once progress reached 0.9 and activation is allowed
        internal bool m_IsLoad;

        public bool isDone => m_IsDone;
        public float progress => m_Progress;
        public bool allowSceneActivation { get => m_Allow; set => m_Allow = value; }

        internal static AsyncOperation Completed() => new AsyncOperation { m_Progress = 1f, m_IsDone = true };

        internal void Finish()
        {
            m_Progress = 1f;
            m_IsDone = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        internal int handle;
        internal string name;
        internal int buildIndex;
        internal bool isLoaded;
        internal bool isUnloaded;
    }

    public struct Scene : IEquatable<Scene>
    {
        readonly SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }
        internal SceneData data => m_Data;

        public int handle => m_Data?.handle ?? 0;
        public string name => m_Data?.name;
        public int buildIndex => m_Data?.buildIndex ?? -1;
        public bool isLoaded => m_Data != null && m_Data.isLoaded;
        public bool IsValid() => m_Data != null && !m_Data.isUnloaded;

        public GameObject[] GetRootGameObjects()
        {
            var l = new List<GameObject>();
            if (m_Data != null)
                foreach (GameObject go in EngineLoop.AllGameObjects())
                    if (!go.m_Destroyed && go.m_Scene == m_Data && go.m_Transform.m_Parent == null) l.Add(go);
            return l.ToArray();
        }

        public bool Equals(Scene other) => handle == other.handle;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => handle;
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public override string ToString() => name;
    }

    public static class SceneManager
    {
        sealed class Entry { public string name; public Action build; }

        static readonly Dictionary<int, Entry> s_Registry = new Dictionary<int, Entry>();
        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static readonly List<AsyncOperation> s_Queue = new List<AsyncOperation>();
        static SceneData s_Active, s_Building;
        static int s_NextHandle;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;

        // ---- stand-in registry: the host (or a test) registers how to build each scene ----
        public static void RegisterScene(int buildIndex, string name, Action build)
        {
            s_Registry[buildIndex] = new Entry { name = name, build = build };
        }

        internal static SceneData SceneForNewObjects()
        {
            if (s_Building != null) return s_Building;
            if (s_Active == null)
            {
                s_Active = new SceneData { handle = ++s_NextHandle, name = "Untitled", buildIndex = -1, isLoaded = true };
                s_Loaded.Add(s_Active);
            }
            return s_Active;
        }

        public static int sceneCount => s_Loaded.Count;
        public static Scene GetSceneAt(int index) => new Scene(s_Loaded[index]);
        public static Scene GetActiveScene() => new Scene(s_Active ?? SceneForNewObjects());
        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data == null || !scene.isLoaded || !s_Loaded.Contains(scene.data)) return false;
            s_Active = scene.data;
            return true;
        }
        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            foreach (SceneData s in s_Loaded) if (s.buildIndex == buildIndex) return new Scene(s);
            return default;
        }
        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go == null || scene.data == null) return;
            if (go.m_Transform.m_Parent != null) throw new ArgumentException("Gameobject is not a root in a scene");
            go.MoveToScene(scene.data);
        }

        // ---- loading ----

        // Stand-in: builds the scene at once (Awake/OnEnable of its objects run right after its build action).
        public static void LoadScene(int sceneBuildIndex)
        {
            if (!s_Registry.TryGetValue(sceneBuildIndex, out Entry e))
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings");
                return;
            }
            var data = new SceneData { handle = ++s_NextHandle, name = e.name, buildIndex = sceneBuildIndex };
            s_Loaded.Add(data);
            Build(data, e, LoadSceneMode.Single);
        }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (!s_Registry.TryGetValue(sceneBuildIndex, out Entry e))
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var data = new SceneData { handle = ++s_NextHandle, name = e.name, buildIndex = sceneBuildIndex };
            s_Loaded.Add(data);
            var op = new AsyncOperation { m_IsLoad = true };
            op.m_Run = () => Build(data, e, mode);
            s_Queue.Add(op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
        {
            SceneData data = GetSceneByBuildIndex(sceneBuildIndex).data;
            if (data == null || !s_Loaded.Contains(data) || data.isUnloaded) return null;
            var op = new AsyncOperation();
            op.m_Run = () => Unload(data);
            s_Queue.Add(op);
            return op;
        }

        // Called by EngineLoop at the start of each frame: every queued load advances towards 0.9 (loading runs in
        // the background); operations complete in order, a load only once its activation is allowed.
        internal static void Process()
        {
            bool first = true;
            foreach (AsyncOperation op in s_Queue.ToArray())
            {
                bool wasReady = op.m_Progress >= 0.9f;
                // Unlike Unity, where progress follows the real loading work, a load here gains a
                // fixed 0.3 per call: 0.3, 0.6, then 0.9 on the third call, whose wasReady is
                // still false, so an allowed load completes on the fourth call at the earliest.
                if (op.m_IsLoad && op.m_Progress < 0.9f) op.m_Progress = Math.Min(0.9f, op.m_Progress + 0.3f);
                if (!first) continue;
                if (op.m_IsLoad && (!wasReady || !op.allowSceneActivation)) { first = false; continue; }
                s_Queue.Remove(op);
                op.m_Run();
                op.Finish();
            }
        }

        static void Build(SceneData data, Entry e, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (SceneData old in s_Loaded.ToArray())
                    if (old != data && old.isLoaded) Unload(old);
            SceneData previousBuilding = s_Building;
            s_Building = data;
            try
            {
                EngineLoop.RunDeferred(e.build);
            }
            finally
            {
                s_Building = previousBuilding;
            }
            data.isLoaded = true;
            if (mode == LoadSceneMode.Single || s_Active == null || !s_Loaded.Contains(s_Active))
                s_Active = data;
            sceneLoaded?.Invoke(new Scene(data), mode);
        }

        static void Unload(SceneData data)
        {
            foreach (GameObject go in new Scene(data).GetRootGameObjects()) EngineLoop.DestroyNow(go);
            data.isLoaded = false;
            data.isUnloaded = true;
            s_Loaded.Remove(data);
            if (s_Active == data) s_Active = s_Loaded.Find(x => x.isLoaded);
            sceneUnloaded?.Invoke(new Scene(data));
        }

        internal static void Reset()
        {
            s_Registry.Clear();
            s_Loaded.Clear();
            s_Queue.Clear();
            s_Active = s_Building = null;
            sceneLoaded = null; sceneUnloaded = null;
        }
    }
}
