// Stand-in for the Unity engine: what Unity's serializer does at runtime - default values of a freshly loaded component, and Instantiate's deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
    internal static class SerializationDefaults
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxDepth = 7;

        internal static bool IsCoreType(Type t) =>
            t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(object);

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && !IsCoreType(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Flags))
                    yield return f;
        }

        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized &&
            (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) &&
            !typeof(Delegate).IsAssignableFrom(f.FieldType);

        internal static bool IsSerializableClass(Type t) =>
            t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) &&
            t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) &&
            (t.Namespace == null || !t.Namespace.StartsWith("System")) &&
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

        internal static bool NeedsDefault(Type t) =>
            t == typeof(string) || t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) ||
            t == typeof(AnimationCurve) || typeof(Events.UnityEventBase).IsAssignableFrom(t) || IsSerializableClass(t);

        // Every serialized field of obj that is null gets the value Unity's deserializer would give it.
        internal static void Apply(object obj) => Apply(obj, 0);
        static void Apply(object obj, int depth)
        {
            if (obj == null || depth > MaxDepth) return;
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                if (!IsSerialized(f)) continue;
                Type ft = f.FieldType;
                object v = f.GetValue(obj);
                if (v == null)
                {
                    if (!NeedsDefault(ft)) continue;
                    v = Create(ft);
                    if (v == null) continue;
                    f.SetValue(obj, v);
                }
                if (ft.IsClass && IsSerializableClass(ft) && !(ft.Namespace ?? "").StartsWith("UnityEngine")) Apply(v, depth + 1);
                else if (ft.IsValueType && !ft.IsPrimitive && !ft.IsEnum && ft.IsDefined(typeof(SerializableAttribute), false) && !(ft.Namespace ?? "").StartsWith("UnityEngine"))
                {
                    Apply(v, depth + 1);
                    f.SetValue(obj, v);
                }
            }
        }

        static object Create(Type t)
        {
            try
            {
                if (t == typeof(string)) return "";
                if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
                return Activator.CreateInstance(t, true);
            }
            catch (Exception) { return null; }
        }
    }

    // Instantiate: deep copy of a GameObject hierarchy (or of a component's, or of a ScriptableObject),
    // serialized field values copied and references into the copied hierarchy remapped.
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (original is GameObject || original is Component)
            {
                GameObject srcRoot = original as GameObject ?? ((Component)original).gameObject;
                var map = new Dictionary<Object, Object>();
                GameObject clone = null;
                EngineLoop.RunDeferred(() =>
                {
                    var pairs = new List<KeyValuePair<Component, Component>>();
                    clone = CloneHierarchy(srcRoot, map, pairs);
                    clone.name = srcRoot.name + "(Clone)";
                    Transform st = srcRoot.transform, ct = clone.transform;
                    if (parent != null)
                    {
                        ct.SetParent(parent, false);
                        if (pos.HasValue) { ct.position = pos.Value; ct.rotation = rot.Value; }
                        else if (worldStays) { ct.position = st.position; ct.rotation = st.rotation; }
                    }
                    else
                    {
                        ct.position = pos ?? st.position;
                        ct.rotation = rot ?? st.rotation;
                    }
                    foreach (var kv in pairs) CopyObject(kv.Key, kv.Value, map);
                });
                return map[original];
            }
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                copy.name = so.name + "(Clone)";
                CopyObject(so, copy, new Dictionary<Object, Object> { { so, copy } });
                return copy;
            }
            // MemberwiseClone is a shallow copy, so reference fields such as collections stay
            // shared with the original; Unity's Instantiate gives an independent object.
            var other = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
            other.m_InstanceID = Object.NewInstanceId();
            other.name = original.name + "(Clone)";
            return other;
        }

        static GameObject CloneHierarchy(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.name);
            map[src] = go;
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.layer = src.layer;
            Transform st = src.transform, ct = go.transform;
            map[st] = ct;
            ct.localPosition = st.localPosition;
            ct.localRotation = st.localRotation;
            ct.localScale = st.localScale;
            foreach (Component c in src.m_Components.ToArray())
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                go.AttachComponent(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (var kv in pairs) if (kv.Value.gameObject == go) EngineLoop.OnComponentAdded(kv.Value);
            foreach (Transform child in st.m_Children.ToArray())
            {
                GameObject cc = CloneHierarchy(child.m_GameObject, map, pairs);
                cc.transform.m_Parent = ct;
                ct.m_Children.Add(cc.transform);
            }
            return go;
        }

        static void CopyObject(Object src, Object dst, Dictionary<Object, Object> map)
        {
            (src as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            bool engineType = (src.GetType().Namespace ?? "").StartsWith("UnityEngine");
            foreach (FieldInfo f in SerializationDefaults.Fields(src.GetType()))
            {
                if (f.IsStatic || f.IsLiteral || f.IsInitOnly && !engineType) continue;
                if (engineType ? f.IsNotSerialized : !SerializationDefaults.IsSerialized(f)) continue;
                f.SetValue(dst, CopyValue(f.GetValue(src), map, 0, engineType));
            }
            (dst as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth, bool shallowUnknown)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is Delegate d) return RemapDelegate(d, map);
            if (depth > 10) return v;
            if (v is Array a)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1, shallowUnknown), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) nl.Add(CopyValue(e, map, depth + 1, shallowUnknown));
                return nl;
            }
            bool engine = (t.Namespace ?? "").StartsWith("UnityEngine");
            if (t.IsValueType)
            {
                if (engine || !t.IsDefined(typeof(SerializableAttribute), false)) return v;
                object boxed = v;
                CopyFields(v, boxed, map, depth, t, false);
                return boxed;
            }
            if (engine || t.IsDefined(typeof(SerializableAttribute), false))
            {
                object n = null;
                if (!engine) try { n = Activator.CreateInstance(t, true); } catch (Exception) { }
                if (n == null) n = FormatterServices.GetUninitializedObject(t);
                (v as ISerializationCallbackReceiver)?.OnBeforeSerialize();
                CopyFields(v, n, map, depth, t, engine);
                (n as ISerializationCallbackReceiver)?.OnAfterDeserialize();
                return n;
            }
            return shallowUnknown ? v : null;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth, Type t, bool allFields)
        {
            for (Type tt = t; tt != null && tt != typeof(object) && tt != typeof(ValueType); tt = tt.BaseType)
                foreach (FieldInfo f in tt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsStatic || f.IsLiteral) continue;
                    object value = f.GetValue(src);
                    if (allFields) f.SetValue(dst, f.IsNotSerialized ? value : CopyValue(value, map, depth + 1, true));
                    else if (SerializationDefaults.IsSerialized(f)) f.SetValue(dst, CopyValue(value, map, depth + 1, false));
                }
        }

        static Delegate RemapDelegate(Delegate d, Dictionary<Object, Object> map)
        {
            Delegate result = null;
            foreach (Delegate part in d.GetInvocationList())
            {
                Delegate p = part;
                if (part.Target is Object target && map.TryGetValue(target, out Object mapped))
                    p = Delegate.CreateDelegate(part.GetType(), mapped, part.Method);
                result = Delegate.Combine(result, p);
            }
            return result;
        }
    }
}
