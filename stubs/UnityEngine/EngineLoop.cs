// Stand-in for the Unity engine: the player loop (object registry, Awake/OnEnable/Start, FixedUpdate + physics, Update, coroutines, LateUpdate, destruction).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        // Unscaled seconds per frame (default 1/60). Time.deltaTime = FrameTime * Time.timeScale.
        public static float FrameTime = 1f / 60f;
        // Set by Application.Quit; the host ends its loop when it sees it.
        public static bool QuitRequested;
        // Raised at the start of every frame (before anything else) and at its end; other stand-ins may hook in.
        public static event Action FrameStarting;
        public static event Action FrameEnded;
        // Raised at the start of Reset so other stand-ins can clear their static state (never cleared).
        public static event Action Resetting;

        static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        static readonly List<ScriptableObject> s_ScriptableObjects = new List<ScriptableObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Component> s_Deferred = new List<Component>();
        static readonly List<KeyValuePair<Object, double>> s_DestroyQueue = new List<KeyValuePair<Object, double>>();
        static int s_DeferDepth;
        static bool s_QuitSent;

        // ---- registry ----
        internal static void Register(GameObject go) => s_GameObjects.Add(go);
        internal static void Register(ScriptableObject so) => s_ScriptableObjects.Add(so);
        internal static GameObject[] AllGameObjects() => s_GameObjects.ToArray();
        internal static ScriptableObject[] AllScriptableObjects() => s_ScriptableObjects.ToArray();

        internal static void OnComponentAdded(Component c)
        {
            Physics.Register(c);
            if (!(c is MonoBehaviour mb)) return;
            s_Behaviours.Add(mb);
            if (s_DeferDepth > 0) { s_Deferred.Add(mb); mb.m_AwakePending = true; return; }
            Refresh(mb);
        }

        // Runs build with Awake/OnEnable of the components it adds held back until it returns (as a scene load does).
        public static void RunDeferred(Action build)
        {
            s_DeferDepth++;
            try { build?.Invoke(); }
            finally
            {
                s_DeferDepth--;
                if (s_DeferDepth == 0)
                {
                    var list = s_Deferred.ToArray();
                    s_Deferred.Clear();
                    foreach (Component c in list) if (c is MonoBehaviour mb) mb.m_AwakePending = false;
                    foreach (Component c in list) if (c is MonoBehaviour mb) Refresh(mb);
                }
            }
        }

        // Brings a behaviour's Awake/OnEnable/OnDisable in line with its enabled flag and its GameObject's activity.
        internal static void Refresh(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || mb.m_Destroyed || mb.m_AwakePending || mb.m_GameObject == null) return;
            bool activeGo = mb.m_GameObject.activeInHierarchy;
            if (activeGo && !mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Messages.Invoke(mb, "Awake");
                if (mb.m_Destroyed) return;
                activeGo = mb.m_GameObject.activeInHierarchy;
            }
            bool should = activeGo && mb.m_Enabled && mb.m_Awoken;
            if (should && !mb.m_EnableNotified)
            {
                mb.m_EnableNotified = true;
                Messages.Invoke(mb, "OnEnable");
            }
            else if (!should && mb.m_EnableNotified)
            {
                mb.m_EnableNotified = false;
                Messages.Invoke(mb, "OnDisable");
            }
            if (!mb.m_GameObject.activeInHierarchy && mb.m_Coroutines.Count > 0) mb.StopAllCoroutines();
        }

        internal static void OnBehaviourEnabledChanged(Behaviour b, bool isActive) => Refresh(b);

        // Runs a change of activity or parent, then refreshes every behaviour below go.
        internal static void ChangeHierarchy(GameObject go, Action change)
        {
            change();
            var list = new List<MonoBehaviour>();
            CollectBehaviours(go, list);
            foreach (MonoBehaviour mb in list) Refresh(mb);
        }
        static void CollectBehaviours(GameObject go, List<MonoBehaviour> list)
        {
            foreach (Component c in go.m_Components) if (c is MonoBehaviour mb) list.Add(mb);
            foreach (Transform t in go.m_Transform.m_Children) CollectBehaviours(t.m_GameObject, list);
        }

        // ---- destruction ----
        internal static void QueueDestroy(Object obj, float delay)
        {
            s_DestroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.s_TimeD + Math.Max(0f, delay)));
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj) || obj.m_Dying) return;
            obj.m_Dying = true;
            switch (obj)
            {
                case GameObject go:
                {
                    var gos = new List<GameObject>();
                    CollectGameObjects(go, gos);
                    var mbs = new List<MonoBehaviour>();
                    CollectBehaviours(go, mbs);
                    foreach (MonoBehaviour mb in mbs)
                        if (mb.m_EnableNotified && !mb.m_Destroyed) { mb.m_EnableNotified = false; Messages.Invoke(mb, "OnDisable"); }
                    foreach (MonoBehaviour mb in mbs)
                        if (mb.m_Awoken && !mb.m_Destroyed) { mb.m_Dying = true; Messages.Invoke(mb, "OnDestroy"); }
                    foreach (GameObject g in gos)
                    {
                        foreach (Component c in g.m_Components) KillComponent(c);
                        g.m_Destroyed = true;
                        s_GameObjects.Remove(g);
                    }
                    Transform t = go.m_Transform;
                    t.m_Parent?.m_Children.Remove(t);
                    t.m_Parent = null;
                    break;
                }
                case Transform _:
                    obj.m_Dying = false;
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                {
                    if (c is MonoBehaviour mb)
                    {
                        if (mb.m_EnableNotified) { mb.m_EnableNotified = false; Messages.Invoke(mb, "OnDisable"); }
                        if (mb.m_Awoken) Messages.Invoke(mb, "OnDestroy");
                    }
                    KillComponent(c);
                    c.m_GameObject?.m_Components.Remove(c);
                    break;
                }
                case ScriptableObject so:
                    Messages.Invoke(so, "OnDisable");
                    Messages.Invoke(so, "OnDestroy");
                    so.m_Destroyed = true;
                    s_ScriptableObjects.Remove(so);
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }
        static void KillComponent(Component c)
        {
            c.m_Destroyed = true;
            if (c is MonoBehaviour mb)
            {
                foreach (Coroutine co in mb.m_Coroutines.ToArray()) co.Stop();
                s_Behaviours.Remove(mb);
            }
            Physics.Unregister(c);
        }
        static void CollectGameObjects(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform t in go.m_Transform.m_Children) CollectGameObjects(t.m_GameObject, list);
        }

        // ---- the frame ----
        public static void RunFrame()
        {
            Input.NextFrameStandIn();
            FrameStarting?.Invoke();
            Time.BeginFrame(FrameTime);
            SceneManager.Process();
            RunStarts();

            while (Time.NextFixedStep())
            {
                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                    if (mb.m_Started && mb.isActiveAndEnabled) CallLoop(mb, "FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                ParticleSystem.PhysicsStepStandIn();
                TickCoroutines(Coroutine.Phase.Fixed);
                Time.EndFixedStep();
                RunStarts();
            }

            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (mb.m_Started && mb.isActiveAndEnabled) CallLoop(mb, "Update");
            TickCoroutines(Coroutine.Phase.Update);
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (mb.m_Started && mb.isActiveAndEnabled) CallLoop(mb, "LateUpdate");
            TickCoroutines(Coroutine.Phase.EndOfFrame);
            // Queued destroys run after the end-of-frame coroutine tick here, unlike Unity, where
            // Destroy takes effect before rendering and so before WaitForEndOfFrame coroutines
            // resume.
            RunDestroyQueue();

            if (QuitRequested && !s_QuitSent)
            {
                s_QuitSent = true;
                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                    if (!mb.m_Destroyed && Messages.Has(mb, "OnApplicationQuit")) Messages.Invoke(mb, "OnApplicationQuit");
            }
            Time.EndFrame();
            FrameEnded?.Invoke();
        }

        static void CallLoop(MonoBehaviour mb, string name)
        {
            if (Messages.Find(mb.GetType(), name) != null) Messages.Invoke(mb, name);
        }

        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                {
                    if (mb.m_Started || !mb.m_Awoken || !mb.m_EnableNotified || !mb.isActiveAndEnabled) continue;
                    mb.m_Started = true;
                    any = true;
                    object r = Messages.Invoke(mb, "Start");
                    if (r is IEnumerator en && mb.isActiveAndEnabled) mb.StartCoroutine(en);
                }
            }
        }

        static void TickCoroutines(Coroutine.Phase phase)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Coroutines.Count == 0) continue;
                foreach (Coroutine co in mb.m_Coroutines.ToArray()) co.Tick(phase);
            }
        }

        static void RunDestroyQueue()
        {
            if (s_DestroyQueue.Count == 0) return;
            var due = new List<Object>();
            for (int i = 0; i < s_DestroyQueue.Count; i++)
            {
                if (s_DestroyQueue[i].Value > Time.s_TimeD) continue;
                due.Add(s_DestroyQueue[i].Key);
                s_DestroyQueue.RemoveAt(i--);
            }
            foreach (Object o in due) DestroyNow(o);
        }

        // Clears every object, scene, physics and time state (tests call it between tests).
        public static void Reset()
        {
            Resetting?.Invoke();
            foreach (GameObject go in s_GameObjects)
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components) c.m_Destroyed = true;
            }
            foreach (ScriptableObject so in s_ScriptableObjects) so.m_Destroyed = true;
            s_GameObjects.Clear();
            s_ScriptableObjects.Clear();
            s_Behaviours.Clear();
            s_Deferred.Clear();
            s_DestroyQueue.Clear();
            s_DeferDepth = 0;
            QuitRequested = false;
            s_QuitSent = false;
            FrameTime = 1f / 60f;
            Time.Reset();
            SceneManager.Reset();
            Physics.Reset();
            PlayerPrefs.DeleteAll();
        }
    }
}
