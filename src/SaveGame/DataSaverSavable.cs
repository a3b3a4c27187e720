/*
 * Saves and restores every Savable in the loaded scenes as a vector of SavableData entries.
 * GetBuffer records each Savable's offset, with a scene index only for objects recreated on load.
 * Load destroys those objects, then recreates them from prefab GUIDs or matches scene objects by
 * save ID. It collects each target together with its byte buffer and only then calls LoadState on
 * all of them. The savables array it leaves behind is what GetSavableByInstanceId searches.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using FlatBuffers;

namespace Alvitec.FarLoneSails.SaveGame
{
    using SceneManager = UnityEngine.SceneManagement.SceneManager;
    public sealed class DataSaverSavable : DataSaver
    {
        /// <summary>
        /// Pairs a target with its saved bytes so LoadState can run once every object for this load
        /// exists.
        /// </summary>
        private class SavableBuffer
        {
            public Savable savable;
            public byte[] buffer;

            public SavableBuffer(Savable savable, byte[] buffer)
            {
                this.savable = savable;
                this.buffer = buffer;
            }
        }

        private Savable[] savables;
        private SavableData data;
        private List<SavableBuffer> savablesBuffer = new List<SavableBuffer>();
        private GameObject prefabTmp;
        private GameObject prefab;
        private byte[] buffer;
        Scene[] activeScenes;

        public VectorOffset GetBuffer(FlatBufferBuilder fbb)
        {
            savables = Object.FindObjectsOfType<Savable>();

            Offset<SavableData>[] offsets = new Offset<SavableData>[savables.Length];

            activeScenes = API.SceneManager.GetActiveUnityScenes();

            for (int i = 0; i < savables.Length; i++){
                if (savables[i].RecreateOnLoad()){
                    // Recreated objects store their scene index so they can be moved back to that
                    // scene; all others pass -1.
                    int scene = API.SceneManager.GetGameObjetctScenePosition(activeScenes, savables[i].gameObject);
                    offsets[i] = savables[i].GetOffset(fbb, scene);
                }else{
                    offsets[i] = savables[i].GetOffset(fbb, -1);
                }
            }

            return SaveData.CreateSavablesVector(fbb, offsets);
        }

        public void Load(SaveData saveData)
        {
            savables = Object.FindObjectsOfType<Savable>();

            for (int i = 0; i < savables.Length; i++){
                if (savables[i].RecreateOnLoad()){
                    if (savables[i].onBeforeRecreation != null){
                        // onBeforeRecreation runs first, while the object still exists.
                        savables[i].onBeforeRecreation.Invoke();
                    }
                    Object.Destroy(savables[i].gameObject);
                }
            }

            savablesBuffer.Clear();

            for (int i = 0; i < saveData.SavablesLength; i++){
                data = saveData.GetSavables(i);

                buffer = new byte[data.BufferLength];
                for (int j = 0; j < buffer.Length; j++){
                    buffer[j] = data.GetBuffer(j);
                }

                // A non-empty GUID marks an entry to recreate from the prefab list. An empty GUID
                // is matched to an existing scene object by save ID instead.
                if (data.Guid != string.Empty){
                    prefabTmp = API.SaveManager.GetPrefabList().GetPrefab(data.Guid);
                    if (prefabTmp != null){
                        prefab = Object.Instantiate(prefabTmp);
                        prefab.name = data.Name;

                        int scene = data.Scene;

                        // An out-of-range scene index falls back to scene 1; for example, index 3
                        // with 2 loaded scenes goes to scene 1.
                        if(SceneManager.sceneCount <= scene){
                            scene = 1;
                        }

                        SceneManager.MoveGameObjectToScene(prefab, SceneManager.GetSceneAt(scene));

                        savablesBuffer.Add(new SavableBuffer(
                            prefab.GetComponent<Savable>()
                                .SetPrefabGuid(data.Guid)
                                .SetExInstanceId(data.InstanceId), buffer)
                        );
                    }else{
                        Debug.LogWarning("SaveGame: Could not find prefab " + data.Name + " (GUID:" + data.Guid + ") in prefab list!");
                    }
                    prefabTmp = null;
                }else{
                    for (int j = 0; j < savables.Length; j++){
                        // Objects with an empty save ID are never matched, and every object
                        // sharing the ID receives the same buffer.
                        if (savables[j].GetSaveId() != string.Empty && savables[j].GetSaveId() == data.Id){
                            savablesBuffer.Add(new SavableBuffer(savables[j].SetExInstanceId(data.InstanceId), buffer));
                        }
                    }
                }
            }

            // State loads only after all entries are processed, in save order.
            for (int i = 0; i < savablesBuffer.Count; i++){
                savablesBuffer[i].savable.LoadState(savablesBuffer[i].buffer);
            }

            // Update savables, new savables could have spawned (the ones destroyed above are found until the frame ends)
            Savable[] before = savables;
            // Keeps objects not recreated on load, plus recreated ones absent from the earlier
            // array, which are the new instances. The destroyed originals drop out.
            savables = System.Array.FindAll(Object.FindObjectsOfType<Savable>(), s => !s.RecreateOnLoad() || System.Array.IndexOf(before, s) == -1);
        }

        /// <summary>
        /// Linear search over the array left by the latest GetBuffer or Load, returning null when
        /// no ex-instance ID matches.
        /// </summary>
        public Savable GetSavableByInstanceId(int instanceId)
        {
            for (int i = 0; i < savables.Length; i++){
                if (savables[i].GetExInstanceId() == instanceId){
                    return savables[i];
                }
            }
            return null;
        }
    }
}
