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
            // Each call makes a new System here, while FMOD for Unity returns the one studio
            // system its RuntimeManager created.
            get { return new FMOD.Studio.System(); }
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

        /// <summary>Nothing is heard, so instances do not follow objects.</summary>
        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, Rigidbody rigidBody)
        {
        }

        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, Rigidbody2D rigidBody2D)
        {
        }

        public static void DetachInstanceFromGameObject(EventInstance instance)
        {
        }
    }

    public static class RuntimeUtils
    {
        public static void EnforceLibraryOrder()
        {
        }

        /// <summary>Empty attributes: set3DAttributes does not keep them.</summary>
        public static ATTRIBUTES_3D To3DAttributes(GameObject go, Rigidbody rigidbody)
        {
            return new ATTRIBUTES_3D();
        }

        public static ATTRIBUTES_3D To3DAttributes(GameObject go, Rigidbody2D rigidbody)
        {
            // This overload also returns empty attributes, while FMOD for Unity fills in position
            // and velocity from the object and its 2D body.
            return new ATTRIBUTES_3D();
        }
    }
}
