// The host's part of Unity's scene loading: objects, components and serialized fields set by name.
using System;
using System.Collections.Generic;
using System.Reflection;
using Alvitec.Toolset.PostProcessor;
using UnityEngine;

namespace FarLoneSails.Host
{
    public static class SceneKit
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, int layer = 0)
        {
            var go = new GameObject(name);
            go.layer = layer;
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y, 0);
            return go;
        }

        /// <summary>Adds a component and sets its serialized fields by name ("field" or "a.b" for nested), as Unity's deserializer does.</summary>
        public static T Add<T>(GameObject go, params object[] nameValuePairs) where T : Component
        {
            // Reuses a component of this type that is already on the object, so a second Add of
            // the same type on one object sets fields on that instance instead of adding another.
            T c = go.GetComponent<T>() ?? go.AddComponent<T>();
            Set(c, nameValuePairs);
            return c;
        }

        public static T Set<T>(T target, params object[] nameValuePairs)
        {
            // The arguments alternate name and value; an odd count makes the last name read one
            // past the end and throw.
            for (int i = 0; i < nameValuePairs.Length; i += 2)
            {
                SetField(target, (string)nameValuePairs[i], nameValuePairs[i + 1]);
            }
            // Runs only after every pair is applied, so a receiver rebuilds its derived state from
            // the final values.
            if (target is ISerializationCallbackReceiver r) r.OnAfterDeserialize();
            return target;
        }

        public static void SetField(object target, string path, object value)
        {
            string[] parts = path.Split('.');
            object owner = target;
            // Each name before the last is read as a field of the previous owner; for
            // "setting.groundType" the owner becomes the object in the setting field, and
            // groundType is then set on it.
            for (int i = 0; i < parts.Length - 1; i++) owner = Field(owner.GetType(), parts[i]).GetValue(owner);
            FieldInfo f = Field(owner.GetType(), parts[parts.Length - 1]);
            f.SetValue(owner, Convert(value, f.FieldType));
        }

        public static object Get(object target, string name) => Field(target.GetType(), name).GetValue(target);

        static FieldInfo Field(Type t, string name)
        {
            // Walks the base types one by one with DeclaredOnly, because GetField on a derived
            // type does not return private fields declared in a base class.
            for (Type b = t; b != null; b = b.BaseType)
            {
                FieldInfo f = b.GetField(name, Fields | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            // A misspelt or renamed field fails while the scene is built, naming the type that was
            // searched first.
            throw new MissingFieldException(t.Name, name);
        }

        static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            // An array given for a List<T> field is copied into a new list element by element, so
            // callers can write new[] { Curve(1, 1) } for either field kind.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && value is Array src)
            {
                var list = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (object o in src) list.Add(o);
                return list;
            }
            // Masks are passed as plain ints, so 1 << 8 becomes a LayerMask of value 256.
            if (type == typeof(LayerMask)) return (LayerMask)System.Convert.ToInt32(value);
            // A GameObject given for a component field yields that object's component of the field
            // type, or null when it has none.
            if (value is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            if (value is Component c && type == typeof(GameObject)) return c.gameObject;
            if (value is Component c2 && type == typeof(Transform)) return c2.transform;
            // Any other value is passed on unchanged and SetValue throws if it does not fit; an
            // int is not widened to float, which is why float fields get literals such as 0f.
            return value;
        }

        /// <summary>
        /// Gives every unset serialized reference to a plain part (GameObject, Transform, an engine or FMOD component
        /// other than physics) a child object of its own, as the menus' and managers' prefabs hold them; panels start hidden.
        /// </summary>
        public static void AutoFill(GameObject root)
        {
            // Includes inactive children; the list is taken once, so components AddComponent
            // creates below are not filled themselves.
            foreach (MonoBehaviour m in root.GetComponentsInChildren<MonoBehaviour>(true))
            {
                // Stops before MonoBehaviour, so only fields declared by game classes are
                // considered, including those of their base classes.
                for (Type t = m.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(Fields | BindingFlags.DeclaredOnly))
                    {
                        bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                        // References already set by Add or Set are kept, so AutoFill runs after
                        // the explicit wiring and only fills what is left.
                        if (!serialized || !IsPlainPart(f.FieldType) || (f.GetValue(m) as UnityEngine.Object) != null) continue;
                        GameObject child = Obj(f.Name, m.transform);
                        // GameObject fields get an inactive child, which is how panels start
                        // hidden; Transform and component children stay active.
                        child.SetActive(f.FieldType != typeof(GameObject));
                        object part = f.FieldType == typeof(GameObject) ? child
                            : f.FieldType == typeof(Transform) ? child.transform : (object)child.AddComponent(f.FieldType);
                        f.SetValue(m, part);
                    }
                }
            }
        }

        static bool IsPlainPart(Type t)
        {
            if (t == typeof(GameObject) || t == typeof(Transform)) return true;
            // Abstract types and the Behaviour and MonoBehaviour bases are refused because
            // AddComponent cannot create them.
            if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t == typeof(MonoBehaviour) || t == typeof(Behaviour)) return false;
            if (typeof(Collider).IsAssignableFrom(t) || t == typeof(Rigidbody)) return false;
            // Only types from the assembly that defines GameObject count as engine parts, plus
            // FmodEvent.
            return t.Assembly == typeof(GameObject).Assembly || t == typeof(Alvitec.FmodEvent);
        }

        /// <summary>A curve through (0,a) and (1,b), as an inspector curve would be drawn.</summary>
        public static AnimationCurve Curve(float a = 0, float b = 1) => AnimationCurve.Linear(0, a, 1, b);

        /// <summary>Runs the build step Unity's build ran: OnPostProcess on every PostProcessBehaviour of the loaded objects.</summary>
        public static void PostProcess()
        {
            // Includes inactive objects, such as panels AutoFill left hidden, so it runs last,
            // after all wiring and AutoFill.
            foreach (PostProcessBehaviour p in UnityEngine.Object.FindObjectsOfType<PostProcessBehaviour>(true)) p.OnPostProcess();
        }
    }
}
