// Stand-in for FMOD for Unity (FMODUnity): RuntimeManager, RuntimeUtils, the EventRef attribute and ParamRef.
using System;
using UnityEngine;
using FMOD;
using FMOD.Studio;

namespace FMODUnity
{
    /// <summary>Marks a string field as an FMOD event path.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EventRefAttribute : Attribute
    {
    }

    [Serializable]
    public class ParamRef
    {
        public string Name;
        public float Value;
    }

    public static class RuntimeManager
    {
        public static FMOD.Studio.System StudioSystem
        {
            get { return new FMOD.Studio.System { handle = new IntPtr(1) }; }
        }

        public static Bus GetBus(string path)
        {
            return new Bus { handle = StandInTable.ForPath(path, () => new StandInTable.BusState { path = path }) };
        }

        public static EventDescription GetEventDescription(string path)
        {
            return new EventDescription { handle = StandInTable.ForPath(path, () => new StandInTable.Description { path = path }) };
        }

        public static EventInstance CreateInstance(string path)
        {
            EventInstance instance;
            GetEventDescription(path).createInstance(out instance);
            return instance;
        }

        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, Rigidbody rigidBody)
        {
            Attach(instance, transform);
        }

        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, Rigidbody2D rigidBody2D)
        {
            Attach(instance, transform);
        }

        public static void DetachInstanceFromGameObject(EventInstance instance)
        {
            Attach(instance, null);
        }

        private static void Attach(EventInstance instance, Transform transform)
        {
            var state = StandInTable.Get<StandInTable.Instance>(instance.handle);
            if (state != null)
            {
                state.attachedTo = transform;
                if (transform != null) instance.set3DAttributes(RuntimeUtils.To3DAttributes(transform));
            }
        }
    }

    public static class RuntimeUtils
    {
        public static void EnforceLibraryOrder()
        {
        }

        public static VECTOR ToFMODVector(this Vector3 vec)
        {
            return new VECTOR { x = vec.x, y = vec.y, z = vec.z };
        }

        public static ATTRIBUTES_3D To3DAttributes(this Transform transform)
        {
            return new ATTRIBUTES_3D { position = transform.position.ToFMODVector(), forward = transform.forward.ToFMODVector(), up = transform.up.ToFMODVector() };
        }

        public static ATTRIBUTES_3D To3DAttributes(GameObject go, Rigidbody rigidbody = null)
        {
            var attributes = go.transform.To3DAttributes();
            if (rigidbody) attributes.velocity = rigidbody.velocity.ToFMODVector();
            return attributes;
        }

        public static ATTRIBUTES_3D To3DAttributes(GameObject go, Rigidbody2D rigidbody)
        {
            var attributes = go.transform.To3DAttributes();
            if (rigidbody) attributes.velocity = ((Vector3)rigidbody.velocity).ToFMODVector();
            return attributes;
        }
    }
}
