using System.IO;
using System.Linq;
using Alvitec.FarLoneSails;
using Alvitec.FarLoneSails.SaveGame;
using FarLoneSails.Host;
using UnityEngine;
using Xunit;

namespace FarLoneSails.Tests
{
    public class SaveTests
    {
        static SaveManager SM => API.SaveManager;
        /// <summary>
        /// Only .sav files count, and a missing folder counts as zero, as it is after deleting all
        /// save points or when the folder is removed.
        /// </summary>
        static int Files => Directory.Exists(SM.GetDataPath()) ? Directory.GetFiles(SM.GetDataPath(), "*.sav").Length : 0;
        static float FrontX => API.Vehicle.GetFront().transform.position.x;
        static float Energy => API.Vehicle.modules.motor.GetEnergy().GetValue();
        /// <summary>
        /// Single also fails the test when more than one item has the name.
        /// </summary>
        static ItemSaver Saver(string name) => Object.FindObjectsOfType<ItemSaver>().Single(s => s.name == name);

        static void StartReady(string path = null)
        {
            Game.Start(path);
            // Tests begin only once the save manager is Idle, so that a save started during
            // loading does not overlap theirs.
            Assert.True(Game.RunUntil(() => API.Vehicle != null && API.Vehicle.IsReady() && SM.GetState() == SaveManager.State.Idle));
        }

        static SaveData Save()
        {
            int n = Files;
            SM.SaveGame();
            // A new file is not enough: the manager must also be back to Idle before the save
            // points are reread.
            Assert.True(Game.RunUntil(() => Files > n && SM.GetState() == SaveManager.State.Idle, 300));
            // The coroutine is run to its end synchronously, so the latest index includes the file
            // just written.
            var e = SM.LoadSavePoints();
            while (e.MoveNext()) { }
            return SM.GetSavePointByIndex(SM.GetLatestSavePointIndex());
        }

        static void WaitLoaded(int frames = 120)
        {
            // The game must reach Idle within 300 frames before the extra frames are run.
            Assert.True(Game.RunUntil(() => SM.GetState() == SaveManager.State.Idle, 300));
            Game.Input("none " + frames);   // module values follow within a second
        }

        [Fact]
        public void DrivingPastTheSavePointSavesAndThePauseMenuLoadsItBack()
        {
            Game.Start();
            Game.Input("none 600", "key:Space 2", "none 900");
            ItemSaver inside = Saver("ItemInside");
            float x = 0, energy = 0, loadedX = 0, item = 0, loadedItem = 0;
            // Values are captured at BeforeSaving, so they match what the file holds rather than
            // the values after more driving.
            SM.AddOnLoadSaveGameListener(t =>
            {
                if (t == SaveManager.EventType.BeforeSaving) { x = FrontX; energy = Energy; item = inside.transform.position.x; }
                // The saver is looked up anew because the loaded scenes hold new objects.
                if (t == SaveManager.EventType.AfterLoading) { loadedX = FrontX; loadedItem = Saver("ItemInside").transform.position.x; }
            });
            // The test drives right one frame at a time, for at most 600 frames, and stops as soon
            // as the first save file exists.
            for (int i = 0; i < 600 && Files == 0; i++) Game.Input("right");
            Assert.InRange(x, 9.5f, 11f);   // the front's nose (x + 2.9) reached the save point at 13
            Assert.Equal(1f, GameObject.Find("SaveScreen").GetComponent<CanvasGroup>().alpha);   // shown while writing

            Game.Input("right 200", "none 30");
            // The item is removed after the save, so its return proves the load restored it.
            inside.GetComponent<Item>().Destroy(0f);   // burned
            Assert.True(FrontX > x + 20f && Energy < energy - 2f);

            // Down selects Load, and the two submits open it and then confirm it.
            Game.Input("pause", "none 5", "down", "none 5", "submit", "none 5", "submit");
            WaitLoaded(2);
            Assert.Equal(x, loadedX, 1);
            Assert.InRange(Energy, energy - 1f, energy);
            Assert.True(inside == null && Mathf.Abs(item - loadedItem) < 0.1f);   // the burned item is back
            Assert.Equal(API.Vehicle.modules.cabin.GetRespawnPoint().x, API.Character.transform.position.x, 0);   // woke up in the cabin
        }

        [Fact]
        public void EveryVehiclePartRoundTripsThroughTheSaveFile()
        {
            StartReady();
            Vehicle v = API.Vehicle;
            var m = v.modules;
            // These are local functions rather than arrays, so the lists can be rebuilt from the
            // new vehicle after the load.
            VehicleModule[] Off() => new VehicleModule[] { m.lift, m.hydrant, m.leashBack, m.leashFront, m.ramp, m.frontLight, m.cabin, m.repairStation, m.motorUpgrade };
            VehicleModule[] Hurt() => new VehicleModule[] { m.motor, m.sail, m.oven, m.itemCollector };
            VehicleModule[] off = Off(), hurt = Hurt();
            // The order matches Hurt(): motor 40, sail 70, and so on.
            float[] health = { 40f, 55f, 70f, 60f };
            foreach (VehicleModule mod in off) mod.SetActive(false);
            for (int i = 0; i < 4; i++) hurt[i].GetHealth().SetValue(health[i], true);
            m.motor.GetEnergy().SetValue(12f);
            m.motor.GetTacho().SetDistance(123f);
            m.motor.GetWheels().DamageFrontWheels();
            // The pivot is set before saving and cleared before loading, so the last assert shows
            // the load restored it.
            API.CameraEngine.SetVehiclePivot(v.GetPivot());
            Vector3 front = v.GetFront().transform.position, back = v.GetBack().transform.position;

            SaveData save = Save();
            VehicleData d = save.GetVehicle(new VehicleData());
            var motor = d.GetMotor(new VehicleMotorData());
            Assert.True(motor.BrokenWheels && !d.GetBack(new VehicleBackData()).BrokeApart && d.FrontCover == v.IsFrontCoverActive());
            Assert.Equal(123f, motor.Distance);

            foreach (VehicleModule mod in off) mod.SetActive(true);
            foreach (VehicleModule mod in hurt) mod.GetHealth().SetValue(100f, true);
            m.motor.GetEnergy().SetValue(30f);
            API.CameraEngine.SetVehiclePivot(null);
            // Both ends are moved 8 to the right, so that matching positions after the load prove
            // they came from the file.
            v.GetFront().Teleport(front + Vector3.right * 8f);
            v.GetBack().Teleport(back + Vector3.right * 8f);

            SM.LoadFromLogic(save, false);
            WaitLoaded();
            v = API.Vehicle;   // the game scenes loaded anew
            m = v.modules;
            off = Off();
            hurt = Hurt();
            Assert.Equal(front.x, v.GetFront().transform.position.x, 0);
            Assert.Equal(back.x, v.GetBack().transform.position.x, 0);
            Assert.All(off, mod => Assert.False(mod.IsActive()));
            // Values are rounded because restored health can differ slightly from the saved value.
            Assert.Equal(health, hurt.Select(mod => Mathf.Round(mod.GetHealth().GetValue())));
            Assert.Equal(12f, Energy, 0);
            Assert.True(API.CameraEngine.IsVehiclePivotActive());
        }

        [Fact]
        public void SavablesAreRecreatedByPrefabGuidOrMatchedBySaveId()
        {
            StartReady();
            ItemSaver inside = Saver("ItemInside"), outside = Saver("ItemOutside");
            Vector3 pIn = inside.transform.position, pOut = outside.transform.position;
            int oldId = inside.GetInstanceID();
            SaveData save = Save();
            // The fuel item carries a prefab guid and no id, while the scene item carries no guid
            // and its own name as id; sorting makes the order fixed.
            Assert.Equal(new[] { "ItemInside:" + Scenes.FuelItemGuid + ":", "ItemOutside::ItemOutside" },
                Enumerable.Range(0, save.SavablesLength).Select(save.GetSavables).Select(s => s.Name + ":" + s.Guid + ":" + s.Id).OrderBy(s => s));

            inside.transform.position += Vector3.up * 5f;
            outside.transform.position += Vector3.left * 3f;
            SM.LoadFromLogic(save, false);
            WaitLoaded();
            ItemSaver again = Saver("ItemInside");
            // The old instance id is expected to resolve to the recreated object.
            Assert.True(inside == null && again == SM.GetSavableByInstanceId(oldId));   // destroyed and made anew from its prefab
            Assert.Equal(pIn.x, again.transform.position.x, 1);
            Assert.Equal(pOut.x, Saver("ItemOutside").transform.position.x, 1);   // the scene object, matched by its save id
        }

        [Fact]
        public void ASaveThatCannotBeWrittenHidesTheSaveScreenAndTheNextSaveIsWritten()
        {
            StartReady();
            // Deleting the folder recursively also removes any earlier save files in it.
            Directory.Delete(SM.GetDataPath(), true);
            File.WriteAllText(SM.GetDataPath(), "");   // a file where the save folder belongs: writing fails
            // A failed write must still return the manager to Idle.
            SM.SaveGame();
            Assert.True(Game.RunUntil(() => SM.GetState() == SaveManager.State.Idle, 300));
            Game.Input("none 60");
            Assert.Equal(0f, GameObject.Find("SaveScreen").GetComponent<CanvasGroup>().alpha);

            // With the blocking file removed, Save() checks that the folder is created again and a
            // file written.
            File.Delete(SM.GetDataPath());
            Save();
        }

        [Fact]
        public void TheNewestSavePointIsContinuedAfterARestartUntilAllAreDeleted()
        {
            StartReady();
            // The path is captured before the restart so the same data folder is reused.
            string path = Application.persistentDataPath;
            Save();
            // The back end is moved before the front end, and both are moved to new places so the
            // second save differs from the first.
            API.Vehicle.GetBack().Teleport(new Vector3(3f, 0.3f), Quaternion.identity);
            API.Vehicle.GetFront().Teleport(new Vector3(9f, 0.3f), Quaternion.identity);
            float newest = FrontX;
            SaveData second = Save();
            SaveData[] all = SM.GetSavePoints();
            Assert.True(all.Length == 2 && all[0] == second && all[0].Date > all[1].Date);   // newest first

            Game.Start(path);   // the program starts again: the game continues from the newest save point, paused
            Assert.True(Game.RunUntil(() => API.Vehicle != null && Mathf.Abs(FrontX - newest) < 0.5f && API.UIManager.GetPauseScreen().IsPaused()));
            Game.Input("pause", "none 90");   // resumed: no intro over the continued game
            Assert.False(((GameObject)SceneKit.Get(API.UIManager.GetScreenIntro(), "panel")).activeSelf);
            // Afterwards there are no files and no latest index, shown as -1.
            SM.DeleteAllSavePoints();
            Assert.True(Files == 0 && SM.GetLatestSavePointIndex() == -1);
        }

        [Fact]
        public void AfterASecondSaveTheLoadSlotOffersIt()
        {
            StartReady();
            Save();
            Game.Input("pause", "none 5", "down", "none 5", "submit", "none 5", "cancel", "pause", "none 5");   // Load shown with the first save
            // Entering Load once caches the list with only the first save, so the second visit
            // must pick up the newer one.
            API.Vehicle.GetBack().Teleport(new Vector3(3f, 0.3f), Quaternion.identity);
            API.Vehicle.GetFront().Teleport(new Vector3(9f, 0.3f), Quaternion.identity);
            float second = FrontX;
            Save();
            Game.Input("pause", "none 5", "down", "none 5", "submit", "none 5", "submit");
            WaitLoaded(2);
            Assert.Equal(second, FrontX, 0);
        }

        [Fact]
        public void ASavePointCutShortIsSkippedAndTheGameStartsPlayable()
        {
            StartReady();
            string path = Application.persistentDataPath;
            Save();
            // Single also asserts that exactly one file exists.
            string file = Directory.GetFiles(SM.GetDataPath()).Single();
            File.WriteAllBytes(file, File.ReadAllBytes(file).Take(300).ToArray());   // the file identifier and the date stay intact

            Game.Start(path);
            Assert.True(Game.RunUntil(() => API.Vehicle != null && API.Vehicle.IsReady()));
            Game.Input("pause", "none 5");
            Assert.True(API.UIManager.GetPauseScreen().IsPaused());
            // Unpausing and then driving shows the broken save did not leave the game stuck.
            Game.Input("pause", "right 300");
            Assert.True(FrontX > 6f);   // the lever drives
        }

        [Fact]
        public void WithoutASavePointLoadIsNotOfferedAndTheLatestLoadRestarts()
        {
            StartReady();
            API.UIManager.GetPauseScreen().OnPauseOn();
            Game.Input("none 5");
            // The button is a non-public field, so it is read through SceneKit.
            Assert.False(((Component)SceneKit.Get(API.UIManager.GetPauseScreen(), "buttonLoad")).gameObject.activeSelf);
            API.UIManager.GetPauseScreen().OnPauseOff();

            Vehicle old = API.Vehicle;
            // With no save points this restarts the game scene instead of loading a file.
            SM.LoadLatestSavePoint();
            Assert.True(Game.RunUntil(() => API.Vehicle != null && API.Vehicle != old && API.Vehicle.IsReady()));
            Assert.True(old == null && Files == 0);   // the game scene was loaded anew
        }
    }
}
