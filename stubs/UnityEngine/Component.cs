// Stand-in for the Unity engine: Component, Behaviour (enabled) and message dispatch by name.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        /// <summary>
        /// Gives null for a component that sits on no GameObject; in Unity every live component has
        /// a transform.
        /// </summary>
        public Transform transform => m_GameObject?.m_Transform;
        internal override string GetName() => m_GameObject != null ? m_GameObject.name : base.GetName();
        internal override void SetName(string value) { if (m_GameObject != null) m_GameObject.name = value; else base.SetName(value); }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                bool wasActive = isActiveAndEnabled;
                m_Enabled = value;
                bool isActive = isActiveAndEnabled;
                if (wasActive != isActive) EngineLoop.OnBehaviourEnabledChanged(this, isActive);
            }
        }
        public bool isActiveAndEnabled => !m_Destroyed && m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy;
    }

    // Finds and calls Unity messages (Awake, Update, OnTriggerEnter...) by name, private or public, as Unity does.
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<(Type, string), MethodInfo> s_Cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            if (s_Cache.TryGetValue((type, name), out MethodInfo mi)) return mi;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    if (m.GetParameters().Length > 1) continue;
                    if (mi == null || m.GetParameters().Length > mi.GetParameters().Length) mi = m;
                }
                if (mi != null) break;
            }
            s_Cache[(type, name)] = mi;
            return mi;
        }

        internal static bool Has(Object c, string name) => Find(c.GetType(), name) != null;

        // Calls the message; returns the method's return value (for IEnumerator Start etc.).
        internal static object Invoke(Object c, string name, object arg = null, bool hasArg = false)
        {
            MethodInfo mi = Find(c.GetType(), name);
            if (mi == null) return null;
            ParameterInfo[] ps = mi.GetParameters();
            object[] args;
            if (ps.Length == 0) args = null;
            else if (hasArg || arg != null) args = new[] { arg };
            else args = new object[] { ps[0].HasDefaultValue ? ps[0].DefaultValue : null };
            try
            {
                return mi.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, c);
                return null;
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e, c);
                return null;
            }
        }

        // Sends to every enabled MonoBehaviour on go (SendMessage semantics). Starts a coroutine if the method returns IEnumerator.
        internal static bool Send(GameObject go, string name, object arg, bool requireActive)
        {
            bool any = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
                if (Find(mb.GetType(), name) == null) continue;
                any = true;
                if (!mb.isActiveAndEnabled && requireActive) continue;
                object r = Invoke(mb, name, arg, arg != null);
                if (r is System.Collections.IEnumerator en && mb.isActiveAndEnabled) mb.StartCoroutine(en);
            }
            return any;
        }
    }
}
