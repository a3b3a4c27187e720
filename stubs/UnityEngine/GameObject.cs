// Stand-in for the Unity engine: GameObject (components, activation, layer, tag, scene).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal SceneData m_Scene;
        int m_Layer;
        string m_Tag = "Untagged";

        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            base.SetName(name);
            m_Scene = SceneManager.SceneForNewObjects();
            EngineLoop.Register(this);
            m_Transform = new Transform();
            AttachComponent(m_Transform);
            if (components != null) foreach (Type t in components) AddComponent(t);
        }

        public Transform transform => m_Transform;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed) return false;
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }
        public int layer { get => m_Layer; set => m_Layer = value; }
        /// <summary>
        /// Any tag and any layer number are accepted here, unlike Unity, which throws for a tag not
        /// defined in the tag manager and logs an error for a layer outside 0 to 31.
        /// </summary>
        public string tag { get => m_Tag; set => m_Tag = value ?? "Untagged"; }
        public Scene scene => new Scene(m_Scene);

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            EngineLoop.ChangeHierarchy(this, () => m_ActiveSelf = value);
        }

        // ---- components ----
        internal void AttachComponent(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType.IsInstanceOfType(m_Transform)) return m_Transform;
                ReplaceTransform((Transform)Activator.CreateInstance(componentType, true));
                return m_Transform;
            }
            if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
                throw new ArgumentException("AddComponent: cannot add " + componentType);
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (!rc.m_Type0.IsAbstract && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            var c = (Component)Activator.CreateInstance(componentType, true);
            SerializationDefaults.Apply(c);
            AttachComponent(c);
            EngineLoop.OnComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>() => ToArray<T>(Collect(typeof(T), 0, true));

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            var l = Collect(type, 1, includeInactive, true);
            return l.Count > 0 ? l[0] : null;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => ToArray<T>(Collect(typeof(T), 1, includeInactive));

        // mode 0: self, 1: self and children (depth first)
        internal List<Component> Collect(Type type, int mode, bool includeInactive, bool firstOnly = false)
        {
            var list = new List<Component>();
            if (mode == 0) { AddMatching(list, type, firstOnly); return list; }
            if (mode == 1) { CollectChildren(this, list, type, includeInactive, firstOnly); return list; }
            return list;
        }
        static void CollectChildren(GameObject go, List<Component> list, Type type, bool includeInactive, bool firstOnly)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            go.AddMatching(list, type, firstOnly);
            if (firstOnly && list.Count > 0) return;
            foreach (Transform c in go.m_Transform.m_Children)
            {
                CollectChildren(c.m_GameObject, list, type, includeInactive, firstOnly);
                if (firstOnly && list.Count > 0) return;
            }
        }
        void AddMatching(List<Component> list, Type type, bool firstOnly)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) { list.Add(c); if (firstOnly) return; }
        }
        static T[] ToArray<T>(List<Component> l)
        {
            var a = new T[l.Count];
            for (int i = 0; i < a.Length; i++) a[i] = (T)(object)l[i];
            return a;
        }

        // A RectTransform (or other Transform kind) takes the place of the Transform, keeping pose and hierarchy.
        void ReplaceTransform(Transform nt)
        {
            Transform old = m_Transform;
            nt.localPosition = old.localPosition; nt.localRotation = old.localRotation; nt.localScale = old.localScale;
            nt.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = nt;
            foreach (Transform c in old.m_Children) { c.m_Parent = nt; nt.m_Children.Add(c); }
            old.m_Children.Clear();
            old.m_Destroyed = true;
            m_Components[m_Components.IndexOf(old)] = nt;
            nt.m_GameObject = this;
            m_Transform = nt;
        }

        // ---- scenes ----
        internal void MoveToScene(SceneData scene)
        {
            m_Scene = scene;
            foreach (Transform c in m_Transform.m_Children) c.m_GameObject.MoveToScene(scene);
        }

        // ---- find ----
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split('/');
                foreach (GameObject go in EngineLoop.AllGameObjects())
                {
                    if (go.m_Destroyed || go.m_Transform.m_Parent != null || go.name != parts[0]) continue;
                    Transform t = parts.Length > 1 ? go.m_Transform.Find(string.Join("/", parts, 1, parts.Length - 1)) : go.m_Transform;
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (GameObject go in EngineLoop.AllGameObjects())
                if (!go.m_Destroyed && go.activeInHierarchy && go.name == name) return go;
            return null;
        }
    }
}
