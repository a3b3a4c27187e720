// Driving: fuel the oven, the engine lever, steam, brake, hits, surfaces.
using System;
using Alvitec.FarLoneSails;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static FarLoneSails.Host.SceneKit;
using static FarLoneSails.Tests.CharacterTests;

namespace FarLoneSails.Tests
{
    public class DriveTests
    {
        static VehicleMotor M => API.Vehicle.modules.motor;
        static float VX => API.Vehicle.GetFront().transform.position.x;
        /// <summary>
        /// Character x relative to the vehicle front plus 3, so it reads as the character's world x
        /// at the start and stays comparable once the vehicle has moved.
        /// </summary>
        static float X => API.Character.transform.position.x - VX + 3f; // on the vehicle as at the start

        static void PushLever(int frames)
        {
            // Walks right until the lever's push force passes 0.5, which means the character is in
            // the lever; with 1 frame the helper only enters it.
            Walk("right", () => M.GetButtonEngine().GetPushForce() > 0.5f);
            Game.Input("right " + frames);
        }

        [Fact]
        public void FuelTheOvenPushTheLeverAndTheVehicleDrives()
        {
            StartInVehicle();
            // The item put into the oven should add about 10 energy; 9.9 leaves room for float
            // error.
            float energy = M.GetEnergy().GetValue();
            var button = GameObject.Find("OvenButton").GetComponent<ButtonPushGeneric>();
            button.outTime = 1f; // the button goes back slower than it goes in (0.3 s)
            float triggered = 0f, released = 0f;
            button.onTriggeredEvent.AddListener(() => triggered = Time.time);
            button.onReleasedEvent.AddListener(() => released = Time.time);
            Walk("right", () => X > 0.2f);
            Game.Input("take", "none 10", "take", "none 30", "jump"); // item onto the oven's lift, jump: oven button
            GameObject item = GameObject.Find("ItemInside");
            Assert.True(Game.RunUntil(() => M.GetEnergy().GetValue() >= energy + 9.9f, 600));
            Assert.True(Game.RunUntil(() => item == null, 300));
            // Follows from the outTime of 1 s set above; the listeners store Time.time at each
            // event.
            Assert.InRange(released - triggered, 0.95f, 1.1f);

            float x = VX;
            PushLever(240);
            Assert.True(VX > x + 5f);
            Assert.True(M.GetSpeed() > 10f);
            // Driving has spent more than 1 of the 10 energy the item gave.
            Assert.True(M.GetEnergy().GetValue() < energy + 9f);
            Assert.True(M.GetTacho().GetDistance() > 0f);
            var shown = (Text)Get(UnityEngine.Object.FindObjectOfType<UIVehicleStats>(), "motorSpeed");
            // The shown speed is an integer and is compared within 2 of the motor's integer speed,
            // not exactly.
            Assert.InRange(int.Parse(shown.text), M.GetSpeedInt() - 2, M.GetSpeedInt() + 2);
            Assert.False(API.Vehicle.IsFrontCoverActive());
            Game.Input("zoomout 30");
            Assert.True(API.Vehicle.IsFrontCoverActive());
        }

        [Fact]
        public void ABarrelInTheOvenExplodesBreaksItAndFiresTheMotor()
        {
            StartInVehicle();
            Walk("right", () => X > -0.4f);                      // past the hose, then looking back at the barrel (x -1)
            Game.Input("left", "none 10", "take");
            Assert.Equal("ExplosiveBarrel", API.Character.GetHoldingItem().name);
            Walk("right", () => X > 0.2f);
            Game.Input("take", "none 30", "jump");               // onto the oven's lift, jump: oven button
            // The stat is written when the barrel explodes in the oven, so waiting on it waits for
            // the blast.
            Assert.True(Game.RunUntil(() => Steamworks.SteamUserStats.StoredStats.ContainsKey("BARREL_1"), 300));
            Assert.Equal(VehicleModuleHealth.State.Defect, API.Vehicle.modules.oven.GetHealth().GetState());
            Assert.True(M.GetFire().GetValue() > 0f);
            Assert.Equal(1f, Steamworks.SteamUserStats.StoredStats["BARREL_1"]); // the barrel's "Fire in the hole" stat
        }

        [Fact]
        public void PushingSpendsEnergyWithoutItTheMotorHiccups()
        {
            StartInVehicle();
            PushLever(1);
            float energy = M.GetEnergy().GetValue();
            // About 100 frames at 1/60 s each is 1.67 s; at 2 energy per second that spends about
            // 3.3, hence the 2.5..4 range.
            Game.Input("right 100"); // ~1.7 s at full push, 2 energy per second
            Assert.InRange(energy - M.GetEnergy().GetValue(), 2.5f, 4f);

            int noEnergy = 0;
            M.AddOnIndicateNoEnergyListener(() => noEnergy++);
            M.GetEnergy().SetValue(0f);
            Game.Input("right 300");
            // Pushing with no energy must raise the no-energy indication at least once while the
            // speed stays near 0.
            Assert.True(noEnergy >= 1);
            Assert.True(Math.Abs(M.GetSpeed()) < 1f);

            // the development mover pushes through VehicleMotor.Move without energy
            float x = VX;
            API.Vehicle.GetFront().GetComponent<TestUnitVehicleMove>().enabled = true;
            Game.Input("none 120");
            Assert.True(VX > x + 0.25f);
        }

        [Fact]
        public void DrivingBuildsSteamTheButtonReleasesItAt100ItBursts()
        {
            StartInVehicle();
            PushLever(150);
            Assert.True(M.GetSteam().GetValue() > 3f);
            float push = 0f;
            M.GetSteam().AddOnSteamPushListener(f => push = f);
            Game.Input("jump", "none 10"); // the steam button above the lever
            Assert.True(push > 0f);
            // Exact zero and no ongoing release must both hold within 400 frames.
            Assert.True(Game.RunUntil(() => M.GetSteam().GetValue() == 0f && !M.GetSteam().IsReleasingSteam(), 400));

            bool burst = false;
            M.GetSteam().AddOnSteamExplosionListener(() => burst = true);
            PushLever(1);
            // The lever is already held, so the next frames of pushing carry steam past 100 and it
            // bursts.
            M.GetSteam().SetValue(99.9f);
            Game.Input("right 30");
            Assert.True(burst);
            Assert.True(M.GetHealth().GetValue() < 100f);
            // After a burst the lever's push force and the steam both fall back to exactly zero.
            Assert.True(Game.RunUntil(() => M.GetButtonEngine().GetPushForce() == 0f && M.GetSteam().GetValue() == 0f, 300));
        }

        [Fact]
        public void BrakeStopsHitSlowsAndDamagesSandHalvesThePush()
        {
            StartInVehicle();
            PushLever(200);
            int withBrakes = 0;
            API.Vehicle.AddOnForceWithBrakesOnListener(() => withBrakes++);
            Walk("left", () => M.IsOnBrakes()); // into the brake lever
            Assert.True(Game.RunUntil(() => Math.Abs(M.GetSpeed()) < 0.5f, 120));
            API.Vehicle.Move(Vector3.right * 0.1f, true, null);
            // Forcing a move while braked calls the listener exactly once.
            Assert.Equal(1, withBrakes);
            UnityEngine.Object.FindObjectOfType<VehicleControl>().ReleaseBreak();
            Assert.False(M.IsOnBrakes());

            PushLever(200);
            float speed = M.GetSpeed();
            Assert.True(speed > 10f);
            API.Vehicle.OnHitConstruction(1f);
            Game.Input("right 20");
            Assert.True(M.IsOnBrakes());
            Assert.True(M.GetSpeed() < speed - 5f);
            // A full hit of 1 leaves 75 of the motor's 100 health.
            Assert.Equal(75f, M.GetHealth().GetValue(), 0);
            Game.Input("none 60");
            // The brakes a hit sets release themselves within 60 frames.
            Assert.False(M.IsOnBrakes());

            // Front and back move by the same offset so the vehicle keeps its length; the front
            // lands at x 150.
            Vector3 d = Vector3.right * (150f - VX); // onto the sand
            API.Vehicle.GetFront().transform.position += d;
            API.Vehicle.GetBack().transform.position += d;
            Game.Input("none 5");
            Assert.Equal(0.5f, M.GetWheels().GetFrontLeft().GetSurfaceSettings().GetSpeed(false));
        }

        // moves the vehicle and the character on it
        static void Shift(float dx)
        {
            Vector3 c = API.Character.transform.position;
            // Front and back move together so the distance between them stays.
            API.Vehicle.GetFront().transform.position += Vector3.right * dx;
            API.Vehicle.GetBack().transform.position += Vector3.right * dx;
            API.Character.transform.position = c; // its motor carries it with the floor it stands on
        }

        [Fact]
        public void OnSandTheLeverDrivesSlowerThanOnTheRoad()
        {
            StartInVehicle();
            PushLever(350);
            float road = M.GetSpeed();
            // Puts the front at x 133, inside the sand.
            Shift(133f - VX); // onto the sand (x 130..170)
            Game.Input("right 250");
            Assert.True(M.GetSpeed() < road - 5f);
        }

        [Fact]
        public void DrivingIntoTheBarrierHitsItAndBreaksIt()
        {
            StartInVehicle();
            Shift(66f); // past the hail, the barrier at x 80 ahead
            float speed = 0f;
            // The condition stores the speed on every step until health first drops, so speed
            // holds the last value before the hit.
            Walk("right", () =>
            {
                if (M.GetHealth().GetValue() < 100f) return true;
                speed = M.GetSpeed();
                return false;
            });
            Assert.True(speed > 10f);
            Assert.True(M.GetSpeed() < 1f); // a hard obstacle stops it as a wall
            Assert.Equal(75f, M.GetHealth().GetValue(), 0);
            Assert.False(GameObject.Find("Barrier").GetComponent<ConstructionObstacle>().IsActive());
            Game.Input("right 250");
            Assert.True(VX > 80f); // on past it
        }

        [Fact]
        public void TheWheelStationsNewWheelsSwitchTheUpgradeOnTheVehicleDrivesFaster()
        {
            StartInVehicle();
            Vector3 seat = API.Character.transform.position;
            API.Character.Teleport(new Vector3(-35f, 0.1f, 0f));
            // entering the attacher lever (x -37) moves the attachers, the wheel lever (x -39) works the wheels;
            // turning inside a lever does not enter it again: down, old wheels off, up, new off the leg, down, new on
            for (int i = 0; i < 5; i++)
            {
                // Even passes end past x -38.8 in the wheel lever, odd ones past x -37.2 in the
                // attacher lever; 30 idle frames follow each pass.
                if (i % 2 == 0) Walk("left", () => API.Character.transform.position.x < -38.8f);
                else Walk("right", () => API.Character.transform.position.x > -37.2f);
                Game.Input("none 30");
            }
            Assert.True(API.Vehicle.modules.motorUpgrade.IsActive());
            // switched on, it takes damage and fire as the other modules: its repair hitbox opens, a fire put out cools down
            VehicleModule upgrade = API.Vehicle.modules.motorUpgrade;
            upgrade.GetHealth().ReduceValue(10f, false);
            Assert.True(((Collider[])Get(GameObject.Find("MotorUpgradeRepair").GetComponent<VehicleModuleRepair>(), "hitboxesRepair"))[0].enabled);
            upgrade.GetFire().SetFire();
            upgrade.GetFire().StopFire();
            // Lit again right after being put out, it stays Off while it cools down.
            upgrade.GetFire().SetFire();
            Assert.Equal(VehicleModuleFire.State.Off, upgrade.GetFire().GetState());
            // Full health again before the drive, so the upgrade's damage does not slow it.
            upgrade.GetHealth().SetValue(100f);

            API.Character.Teleport(seat);
            PushLever(400);
            Assert.True(M.GetSpeed() > 40f); // the old motor's top speed
        }

        [Fact]
        public void AnEnergyDisplayEnabledAgainShowsItsBarsFromTheSameStart()
        {
            EngineLoop.Reset();
            var go = new GameObject("LandCruiserDisplay");
            // Kept inactive while Add sets the layer fields, so the first enable already sees
            // them.
            go.SetActive(false);
            Transform bar = new GameObject("Layer1").transform;
            var display = Add<LandCruiserEnergyDisplay>(go, "displayLayer1", bar, "displayLayer2", new GameObject("Layer2").transform,
                "displayLayer3", new GameObject("Layer3").transform);
            go.SetActive(true);
            EngineLoop.RunFrame();
            float y = bar.localPosition.y;
            Assert.True(y < 0f);                                   // 20 of 100: down from its start
            // A disable and enable cycle must not move the bar's start again; y is compared to 3
            // decimals.
            display.enabled = false;
            display.enabled = true;
            EngineLoop.RunFrame();
            Assert.Equal(y, bar.localPosition.y, 3);
        }
    }
}
