using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using FlatBuffers;
using Alvitec.Toolset;

namespace Alvitec.FarLoneSails.SaveGame
{
    /// <summary>
    /// Writes the save points (one file each under GetDataPath()) and restores the game from them
    /// through DataSaverCharacter, DataSaverVehicle and DataSaverSavable.
    /// </summary>
    public sealed class SaveManager : MonoBehaviour
    {
        public enum State { Idle, Saving, Loading }
        public enum EventType { BeforeSaving, AfterSaving, AfterLoading, PostLoading }
        public delegate void OnLoadSaveGame(EventType type);

        private const string folderName = "SavePoints";
        private const string filePrefix = "savepoint_";
        private const string fileExtension = ".sav";

        [Header("References")]
        [SerializeField] private PrefabList prefabList;     // Prefabs that savables are re-created from
        [SerializeField] private UIScreenSave saveScreen;   // Shown while saving when the saving image is on

        private State state = State.Idle;
        private OnLoadSaveGame onLoadSaveGame;
        private readonly List<SaveData> savePoints = new List<SaveData>();   // Newest first
        /// <summary>
        /// Starts dirty, so the first LoadLatestSavePoint reads the folder.
        /// </summary>
        private bool savePointListDirty = true;

        /// <summary>
        /// Reused for every save and cleared at the start of each build; it grows past 1024 bytes
        /// as needed.
        /// </summary>
        private readonly FlatBufferBuilder fbb = new FlatBufferBuilder(1024);
        private readonly DataSaverCharacter dataSaverCharacter = new DataSaverCharacter();
        private readonly DataSaverVehicle dataSaverVehicle = new DataSaverVehicle();
        private readonly DataSaverSavable dataSaverSavable = new DataSaverSavable();

        #region Save points
        /// <summary>Called once at the start of the core: makes the save folder and reads the save points.</summary>
        public IEnumerator InitSave()
        {
            Directory.CreateDirectory(GetDataPath());
            // LoadSavePoints is an iterator, so the files are read only when the caller first
            // steps it.
            return LoadSavePoints();
        }

        /// <summary>Reads every save point file of GetDataPath(), newest first.</summary>
        public IEnumerator LoadSavePoints()
        {
            ReadSavePoints();
            yield break;
        }

        /// <summary>The save points, newest first; the UI has taken the change, so the list is no longer dirty.</summary>
        public SaveData[] GetSavePoints()
        {
            // Returns a copy, so callers can't change the list.
            savePointListDirty = false;
            return savePoints.ToArray();
        }

        /// <summary>Index of the newest save point, -1 when there is none.</summary>
        public int GetLatestSavePointIndex()
        {
            int latest = -1;
            for (int i = 0; i < savePoints.Count; i++)
            {
                // Strict >, so among equal dates the first is kept; after ReadSavePoints this is
                // index 0.
                if (latest == -1 || savePoints[i].Date > savePoints[latest].Date)
                {
                    latest = i;
                }
            }
            return latest;
        }

        public SaveData GetSavePointByIndex(int index)
        {
            // Gives null for any index out of range, including -1.
            return index >= 0 && index < savePoints.Count ? savePoints[index] : null;
        }

        public bool IsSavePointListDirty()
        {
            return savePointListDirty;
        }

        public void SetSavePointListDirty()
        {
            savePointListDirty = true;
        }

        public void DeleteAllSavePoints()
        {
            string path = GetDataPath();
            if (Directory.Exists(path))
            {
                foreach (string file in Directory.GetFiles(path))
                {
                    // Only files that read as save points are deleted; other files in the folder
                    // stay.
                    if (ReadSavePoint(file) != null)
                    {
                        File.Delete(file);
                    }
                }
            }
            savePoints.Clear();
            // The list is now empty, as the folder is, so it is not dirty.
            savePointListDirty = false;
            Debug.Log("SaveManager: all save points deleted");
        }

        /// <summary>Folder of the save point files.</summary>
        public string GetDataPath()
        {
            return Path.Combine(Application.persistentDataPath, folderName);
        }

        private void ReadSavePoints()
        {
            savePoints.Clear();
            string path = GetDataPath();
            if (Directory.Exists(path))
            {
                foreach (string file in Directory.GetFiles(path))
                {
                    SaveData data = ReadSavePoint(file);
                    if (data != null)
                    {
                        savePoints.Add(data);
                    }
                }
            }
            // b before a sorts descending, newest first; equal dates keep no fixed order.
            savePoints.Sort((a, b) => b.Date.CompareTo(a.Date));
        }

        /// <summary>The save point in the file, null when the file is no save point or its date or character can't be read (cut short).</summary>
        private static SaveData ReadSavePoint(string file)
        {
            byte[] bytes;
            try
            {
                bytes = File.ReadAllBytes(file);
            }
            catch (IOException)
            {
                return null;
            }

            // A finished flatbuffer starts with a 4-byte root offset and a 4-byte file identifier,
            // so a shorter file can't hold the identifier.
            if (bytes.Length < 8)
            {
                return null;
            }

            ByteBuffer bb = new ByteBuffer(bytes);
            if (!SaveData.SaveDataBufferHasIdentifier(bb))
            {
                return null;
            }

            SaveData data = SaveData.GetRootAsSaveData(bb);
            try
            {
                // Both reads throw ArgumentOutOfRangeException on a bad file: DateTime for ticks
                // outside its range, the buffer for an offset past its end.
                new DateTime(data.Date);
                DataSaver.FBVec3(data.GetCharacter(new CharacterData()).GetPos(new Vec3()));   // written first, so it ends the file: gone when the file is cut short
            }
            catch (ArgumentOutOfRangeException)
            {
                Debug.LogWarning("SaveManager: save point " + file + " can't be read, skipped");
                return null;
            }
            return data;
        }
        #endregion

        #region Saving
        /// <summary>Saves the game as a new save point (called by a save point's scene event).</summary>
        public void SaveGame()
        {
            // Only one save or load runs at a time; a save asked for meanwhile is dropped, not
            // queued.
            if (state != State.Idle)
            {
                Debug.LogWarning("SaveManager: " + state + ", save skipped");
                return;
            }
            StartCoroutine(ISaveGame());
        }

        private IEnumerator ISaveGame()
        {
            state = State.Saving;
            FireEvent(EventType.BeforeSaving);

            // The ticks also name the file, as savepoint_<ticks>.sav.
            long date = DateTime.Now.Ticks;
            byte[] bytes = BuildSaveData(date);
            if (bytes == null)
            {
                state = State.Idle;
                yield break;
            }

            // The data is built before the screen shows, so it holds the game as it was when the
            // save was asked for, not after the frames Show waits.
            bool showScreen = saveScreen != null && API.Settings.GetGeneralConfig().GetSavingImgOn();
            if (showScreen)
            {
                yield return saveScreen.Show();
            }

            string file = Path.Combine(GetDataPath(), filePrefix + date + fileExtension);
            try
            {
                // Makes the folder again in case it was removed after InitSave.
                Directory.CreateDirectory(GetDataPath());
                File.WriteAllBytes(file, bytes);
                Debug.Log("SaveManager: saved save point " + file);
            }
            catch (Exception e)
            {
                Debug.LogError("SaveManager: save failed: " + e);
            }

            // Dirty even when the write failed, so the list is read from disk again.
            SetSavePointListDirty();
            // A load started during the yields above has set Loading; that state must not be
            // overwritten.
            if (state == State.Saving)
            {
                state = State.Idle;
            }
            FireEvent(EventType.AfterSaving);

            if (showScreen)
            {
                yield return saveScreen.Hide();
            }
        }

        /// <summary>The save point as a finished flatbuffer, null when the game could not be read.</summary>
        private byte[] BuildSaveData(long date)
        {
            try
            {
                fbb.Clear();
                // FlatBuffers needs nested tables and vectors finished before StartSaveData opens
                // the table that refers to them.
                Offset<CharacterData> character = dataSaverCharacter.GetBuffer(fbb);
                Offset<VehicleData> vehicle = dataSaverVehicle.GetBuffer(fbb);
                VectorOffset savables = dataSaverSavable.GetBuffer(fbb);

                SaveData.StartSaveData(fbb);
                SaveData.AddDate(fbb, date);
                SaveData.AddSavables(fbb, savables);
                SaveData.AddCharacter(fbb, character);
                SaveData.AddVehicle(fbb, vehicle);
                // Finishing writes the file identifier that ReadSavePoint checks.
                SaveData.FinishSaveDataBuffer(fbb, SaveData.EndSaveData(fbb));
                // Copies only the used part of the builder's buffer.
                return fbb.SizedByteArray();
            }
            catch (Exception e)
            {
                Debug.LogError("SaveManager: save failed: " + e);
                return null;
            }
        }
        #endregion

        #region Loading
        /// <summary>
        /// Restores the game from a save point once the vehicle and character exist.
        /// fromStartup: the game scenes are still coming up, so the load also waits until the vehicle is ready.
        /// </summary>
        public void LoadFromLogic(SaveData data, bool fromStartup)
        {
            // A second load while one runs is ignored; a load during a save goes ahead.
            if (data == null || state == State.Loading)
            {
                return;
            }
            state = State.Loading;
            StartCoroutine(ILoad(data, fromStartup));
        }

        /// <summary>Loads the newest save point; without one the game starts over.</summary>
        public void LoadLatestSavePoint()
        {
            if (savePointListDirty)
            {
                // Reads the folder again so that a save written since the last listing counts.
                ReadSavePoints();
            }

            int latest = GetLatestSavePointIndex();
            if (latest == -1)
            {
                Debug.Log("SaveManager: no save point, restarting the game");
                API.SceneManager.RestartGame(false);
                FireEvent(EventType.AfterLoading);   // the death screen fades out over the new game
                return;
            }
            LoadFromLogic(GetSavePointByIndex(latest), false);
        }

        private IEnumerator ILoad(SaveData data, bool fromStartup)
        {
            if (!fromStartup && !API.SceneManager.IsLastSavePointLoadedFromStartup())
            {
                // a save point holds only part of the game's state: it is applied to freshly loaded game scenes, as at startup
                API.SceneManager.RestartGame(false);
                while (API.SceneManager.IsRestarting())
                {
                    yield return null;
                }
            }

            // Polled once per frame, with no time limit.
            while (API.Vehicle == null || API.Character == null || (fromStartup && !API.Vehicle.IsReady()))
            {
                yield return null;
            }

            Debug.Log("SaveManager: loading save point of " + new DateTime(data.Date));
            try
            {
                // Character, vehicle, then savables; an exception skips the loaders after it, but
                // the state still returns to Idle and the events still fire.
                dataSaverCharacter.Load(data.GetCharacter(new CharacterData()));
                dataSaverVehicle.Load(data.GetVehicle(new VehicleData()), this);
                dataSaverSavable.Load(data);
            }
            catch (Exception e)
            {
                Debug.LogError("SaveManager: load failed: " + e);
            }

            // Lets one physics step run on the loaded state before listeners hear AfterLoading.
            yield return Waiter.waitForFixedUpdate;

            state = State.Idle;
            FireEvent(EventType.AfterLoading);
            // PostLoading fires only after every AfterLoading listener has run.
            FireEvent(EventType.PostLoading);
        }

        public State GetState()
        {
            return state;
        }

        public PrefabList GetPrefabList()
        {
            return prefabList;
        }

        /// <summary>The savable that had this instance id when the loaded save point was written.</summary>
        public Savable GetSavableByInstanceId(int instanceId)
        {
            return dataSaverSavable.GetSavableByInstanceId(instanceId);
        }
        #endregion

        #region Events
        public void AddOnLoadSaveGameListener(OnLoadSaveGame listener)
        {
            onLoadSaveGame += listener;
        }

        public void RemoveOnLoadSaveGameListener(OnLoadSaveGame listener)
        {
            onLoadSaveGame -= listener;
        }

        private void FireEvent(EventType type)
        {
            // Delegates are immutable, so listeners added or removed during the call take effect
            // from the next event.
            if (onLoadSaveGame != null)
            {
                onLoadSaveGame.Invoke(type);
            }
        }
        #endregion
    }
}
