using UnityEngine;
using FlatBuffers;

namespace Alvitec.FarLoneSails.SaveGame
{
    /// <summary>
    /// A component whose state goes into the save points. Subclasses write their state in SaveState (with fbb) and read it back in LoadState.
    /// Objects with a prefab GUID are destroyed and re-created from the prefab list on load; others are matched by their save id.
    /// </summary>
    public abstract class Savable : MonoBehaviour
    {
        [SerializeField] private string saveId = string.Empty;      // Matches a scene object to its saved state (objects not re-created on load)
        [SerializeField] private string prefabGuid = string.Empty;  // GUID of the prefab in SaveManager's prefab list (objects re-created on load)

        /// <summary>Invoked before the object is destroyed to be re-created on load.</summary>
        public System.Action onBeforeRecreation;

        protected FlatBufferBuilder fbb = new FlatBufferBuilder(64);
        private int exInstanceId;

        /// <summary>Restores the state that SaveState wrote.</summary>
        public abstract void LoadState(byte[] buffer);

        /// <summary>Returns the current state as a finished flatbuffer.</summary>
        protected abstract byte[] SaveState();

        /// <summary>Writes this savable as a SavableData table into the save point's builder.</summary>
        public Offset<SavableData> GetOffset(FlatBufferBuilder builder, int scene)
        {
            VectorOffset buffer = SavableData.CreateBufferVector(builder, SaveState());
            StringOffset id = builder.CreateString(GetSaveId());
            StringOffset guid = builder.CreateString(GetPrefabGuid());
            StringOffset objectName = builder.CreateString(gameObject.name);

            SavableData.StartSavableData(builder);
            SavableData.AddId(builder, id);
            SavableData.AddGuid(builder, guid);
            SavableData.AddName(builder, objectName);
            SavableData.AddScene(builder, scene);
            SavableData.AddInstanceId(builder, GetInstanceID());
            SavableData.AddBuffer(builder, buffer);
            return SavableData.EndSavableData(builder);
        }

        /// <summary>True for prefab instances: they are destroyed and re-created from their prefab on load.</summary>
        public bool RecreateOnLoad()
        {
            return GetPrefabGuid() != string.Empty;
        }

        public string GetSaveId()
        {
            return saveId ?? string.Empty;
        }

        public string GetPrefabGuid()
        {
            return prefabGuid ?? string.Empty;
        }

        public Savable SetPrefabGuid(string guid)
        {
            prefabGuid = guid;
            return this;
        }

        /// <summary>Instance id this object had when the loaded save point was written (references in saved states use it).</summary>
        public Savable SetExInstanceId(int instanceId)
        {
            exInstanceId = instanceId;
            return this;
        }

        public int GetExInstanceId()
        {
            return exInstanceId;
        }
    }
}
