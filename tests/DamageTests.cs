// Damage, fire, hose, repair, game over: the host's scene, then the rules.
using System;
using System.Collections.Generic;
using Alvitec.FarLoneSails;
using Alvitec.FarLoneSails.SaveGame;
using UnityEngine;
using Xunit;
using static FarLoneSails.Host.SceneKit;
using R = Alvitec.FarLoneSails.VehicleModuleReference;
using F = Alvitec.FarLoneSails.VehicleModuleFire.State;
using H = Alvitec.FarLoneSails.VehicleModuleHealth.State;
using D = Alvitec.FarLoneSails.VehicleModuleDamage;

namespace FarLoneSails.Tests
{
    public class DamageTests
    {
        /// <summary>
        /// This is a shorthand for the vehicle's module with the given reference.
        /// </summary>
        static VehicleModule M(R r) => API.Vehicle.GetControls(r);
        static VehicleMotorEnergy Energy => API.Vehicle.modules.motor.GetEnergy();
        static float X => API.Character.transform.position.x;
        /// <summary>
        /// This finds the scene object named after the reference with "Repair" appended; for
        /// example R.Oven gives "OvenRepair". It then reads the named field of that object's
        /// VehicleModuleRepair and casts it to T.
        /// </summary>
        static T Part<T>(R r, string field) => (T)Get(GameObject.Find(r + "Repair").GetComponent<VehicleModuleRepair>(), field);
        static T Cabin<T>(string f) => Part<T>(R.Cabine, f);

        /// <summary>
        /// Like the walk in the character tests, but capped at 400 inputs and always followed by
        /// ten idle steps, so the character has stopped before the caller goes on.
        /// </summary>
        static void Walk(string dir, Func<bool> until)
        {
            for (int i = 0; i < 400 && !until(); i++) Game.Input(dir);
            Game.Input("none 10");
        }

        [Fact]
        public void ABurningModuleIsPutOutWithTheHoseThenRepairedAtTheStation()
        {
            Game.StartInVehicle();
            VehicleModule motor = M(R.Motor);
            // The hit takes 50 health from the motor and starts a big fire at once.
            new D { module = R.Motor, damageAmount = 50f, damageMode = D.DamgeMode.ReduceHealth, fireMode = D.FireMode.StartBigFire }.ApplyDamage();
            Assert.Equal(F.FireBig, motor.GetFire().GetState());
            float energy = Energy.GetValue();

            Game.Input("take"); // the hose at the hydrant
            // The hose must bring the fire's value down to 0 within 400 steps, and doing so uses
            // up motor energy.
            Assert.True(Game.RunUntil(() => motor.GetFire().GetValue() == 0f, 400));
            Assert.True(Energy.GetValue() < energy);
            // A second take puts the hose back, so its rope is no longer planted.
            Game.Input("take");
            Assert.False(API.Vehicle.modules.hydrant.rope.IsPlanted());

            Walk("right", () => X > 0.8f); // to the station
            // The hit left at most 50 health. Burning until the fire was out may have lowered it
            // further, but not below 40.
            Assert.InRange(motor.GetHealth().GetValue(), 40f, 50f);
            energy = Energy.GetValue();
            // Taking at the station starts the repair, which must reach full health and cost
            // energy.
            Game.Input("take");
            Assert.True(Game.RunUntil(() => motor.GetHealth().GetValue() == 100f, 600));
            Assert.True(Energy.GetValue() < energy);
        }

        [Fact]
        public void ATornSailIsRepairedWithTheRepairRope()
        {
            Game.StartInVehicle();
            VehicleModule sail = M(R.Sail);
            sail.GetHealth().ReduceValue(100f, false);
            Walk("right", () => X > 0.8f); // to the station
            // This takes the repair rope at the station. Walking on with it brings its repair area
            // over the sail.
            Game.Input("take");
            Walk("right", () => X > 2f); // the repair area over the sail's hitbox
            Assert.True(Game.RunUntil(() => sail.GetHealth().GetValue() == 100f, 600));
        }

        [Fact]
        public void HealthStatesChangeAtTheirLimitsAndTheRepairHitboxOpensBelowFull()
        {
            Game.StartInVehicle();
            VehicleModuleHealth h = M(R.Cabine).GetHealth();
            // This is the cabin's first repair hitbox. It stays closed while the module is at full
            // health.
            Collider hitbox = Cabin<Collider[]>("hitboxesRepair")[0];
            var seen = new List<string>();
            // Every health change is recorded as "type state", so later lines can pick out the
            // Enter events and the last one seen.
            h.AddOnHealthChangeListener((t, s) => seen.Add(t + " " + s));
            Assert.False(hitbox.enabled);

            h.ReduceValue(40f, false); // 60: the damaged limit
            Assert.Equal(new[] { "Enter Damaged" }, seen.FindAll(e => e.StartsWith("Enter")));
            // The health bar's vertical scale follows health as a fraction of 100: 60 gives 0.6,
            // compared to three places.
            Assert.Equal(0.6f, ((Transform)Get(Get(h, "bar"), "bar")).localScale.y, 3);
            Assert.True(hitbox.enabled);
            Assert.True(Cabin<ParticleSystem>("damagedParticle").isPlaying);

            // Setting the module to defect brings health down to 30. It also swaps the damaged
            // particles for the defect ones.
            new D { module = R.Cabine, damageMode = D.DamgeMode.SetToDefect }.ApplyDamage();
            Assert.Equal(30f, h.GetValue());
            Assert.Equal(H.Defect, h.GetState());
            Assert.False(Cabin<ParticleSystem>("damagedParticle").isPlaying);
            Assert.True(Cabin<ParticleSystem>("defectParticle").isPlaying);
            new D { module = R.Cabine, damageMode = D.DamgeMode.SetToDamaged }.ApplyDamage();
            Assert.Equal(30f, h.GetValue()); // never heals

            // A 500 hit cannot go below 0, and at 0 the module is broken.
            h.ReduceValue(500f, false);
            Assert.Equal(0f, h.GetValue());
            Assert.Equal(H.Broken, h.GetState());
            // the repair station switched off and on again counts the damage anew: repaired, no damage is left
            VehicleRepairStation station = API.Vehicle.modules.repairStation;
            var events = (VehhicleRepairStationEvents)Get(station, "events");
            string told = null;
            events.onMin1Damaged.AddListener(() => told = "damage");
            events.onNoDamagedLeft.AddListener(() => told = "no damage");
            station.SetActive(false);
            station.SetActive(true);
            // Full health brings the state back to Working and closes the repair hitbox. The
            // station, restarted just before, reports that no damage is left.
            h.SetValue(100f);
            Assert.Equal(H.Working, h.GetState());
            Assert.Equal("Enter Full", seen[seen.Count - 1]);
            Assert.False(hitbox.enabled);
            Assert.Equal("no damage", told);

            // a module switched off while its health bar blinks: on again, its bar blinks at the next hit (on, then off)
            VehicleModule lift = M(R.Lift);
            var bar = (Material)Get(Get(Get(lift.GetHealth(), "bar"), "blinkAnimation"), "material");
            lift.GetHealth().ReduceValue(10f, false);
            lift.SetActive(false);
            lift.SetActive(true);
            lift.GetHealth().ReduceValue(10f, false);
            // The blink is detected when the bar material's red channel falls under 0.01 within
            // 150 steps.
            Assert.True(Game.RunUntil(() => bar.color.r < 0.01f, 150));
        }

        [Fact]
        public void FireGrowsBigBurnsSpreadsToItsAttractorAndCoolsDown()
        {
            Game.StartInVehicle();
            VehicleModule oven = M(R.Oven), lift = M(R.Lift);
            // With the faster growth and a 100 chance of fire, the hit on the next line starts a
            // fire within two steps.
            Set(oven.GetFire(), "growSpeed", 20f);
            oven.GetHealth().SetChanceOfFire(100f);
            oven.GetHealth().ReduceValue(50f); // a hard hit, a sure chance of fire
            Game.Input("none 2");
            Assert.Equal(F.Fire, oven.GetFire().GetState());
            // While the oven burns, its water hitbox is open and it gives off smoke.
            Collider water = Part<Collider[]>(R.Oven, "hitboxesWater")[0];
            Assert.True(water.enabled);
            Assert.True(Part<ParticleSystem>(R.Oven, "smokeParticle").isPlaying);

            Assert.True(Game.RunUntil(() => oven.GetFire().GetState() == F.FireBig, 300));
            Assert.True(Part<ParticleSystem>(R.Oven, "fireBigParticle").isPlaying);
            Assert.Equal(F.Off, lift.GetFire().GetState()); // the lift attracts it from 60
            Assert.True(Game.RunUntil(() => lift.GetFire().GetState() != F.Off, 60));
            // Once the lift has caught fire, the oven's fire is at 60 or more and has burnt the
            // oven's health below 50.
            Assert.True(oven.GetFire().GetValue() >= 60f);
            Assert.True(oven.GetHealth().GetValue() < 50f);

            // an explosive item lying in the burning oven's flames catches fire, burns down and explodes
            Item item = GameObject.Find("ItemInside").GetComponent<Item>();
            ItemFire burn = item.GetFire();
            var boom = (ItemFire.Explosion)Get(burn, "explosion");
            Set(burn, "timeToBurn", 1f);
            // The explosion is switched on and set to go off when the item is destroyed. Together
            // with the one-second burn time, this keeps the sequence within the frame limits that
            // follow.
            Set(boom, "enabled", true, "mode", ItemFire.Explosion.Mode.OnDestroy);
            // This puts the item just below and to the right of the oven's repair object, in its
            // flames.
            item.transform.position = GameObject.Find("OvenRepair").transform.position + new Vector3(0.3f, -0.75f, 0f);
            var fireStart = (UnityEngine.Events.UnityEvent)Get(Get(burn, "events"), "onFireStart");
            int started = 0;
            fireStart.AddListener(() => started++);
            Assert.True(Game.RunUntil(() => started == 1, 60));
            Assert.True(((ParticleSystem)Get(burn, "fireParticle")).isPlaying);
            Assert.False(boom.done);
            Assert.True(Game.RunUntil(() => boom.done, 90));
            Assert.False(item.IsTakeable());
            // Unity's == reports a destroyed object as null, so this waits until the item is gone.
            // The fire started only once before that.
            Assert.True(Game.RunUntil(() => item == null, 150));
            Assert.Equal(1, started);

            oven.GetFire().StopFire();
            // Stopping the fire closes the water hitbox.
            Assert.False(water.enabled);
            oven.GetFire().SetFire(); // refused while cooling down
            Assert.Equal(F.Off, oven.GetFire().GetState());
        }

        [Fact]
        public void WithoutEnergyHoseAndStationRefuseButTheFakeRepairs()
        {
            Game.StartInVehicle();
            VehicleModule motor = M(R.Motor);
            VehicleHydrant hose = API.Vehicle.modules.hydrant;
            Energy.SetValue(0f);
            motor.GetFire().SetFireBig();
            // Without energy, the hose is taken and its rope planted, but no water flows, so the
            // big fire stays above 50.
            Game.Input("take", "none 60");
            Assert.True(hose.rope.IsPlanted());
            Assert.False(hose.waterParticle.isPlaying);
            Assert.True(motor.GetFire().GetValue() > 50f);
            Game.Input("take");
            // The fire is put out by hand and 50 health is taken, leaving the motor to be
            // repaired.
            motor.GetFire().StopFire();
            motor.GetHealth().ReduceValue(50f, false);

            Walk("right", () => X > 0.8f);
            Game.Input("take", "none 60");
            VehicleRepairStation st = API.Vehicle.modules.repairStation;
            // Without energy, the station's rope is planted but its repair collider stays closed,
            // so health does not rise.
            Assert.True(((Alvitec.RopeSystem.Rope)Get(st, "rope")).IsPlanted());
            Assert.False(((Collider)Get(st, "repairCollider")).enabled);
            Assert.True(motor.GetHealth().GetValue() < 60f);
            Game.Input("take");

            Walk("left", () => X < 0.2f); // a fake station beside the character
            // The fake station is moved one unit above the character so that the next take reaches
            // it.
            GameObject.Find("RepairStationFake").transform.position = API.Character.transform.position + Vector3.up;
            Game.Input("none 2", "take");
            Walk("right", () => X > 0.8f);
            // The fake station brings health back to 100 while energy stays at 0.
            Assert.True(Game.RunUntil(() => motor.GetHealth().GetValue() == 100f, 600));
            Assert.Equal(0f, Energy.GetValue());
        }

        [Fact]
        public void AGhostLeavingTheFakeStationIsLetGoAndATakeOutsidePlantsNoRope()
        {
            Game.StartInVehicle();
            Walk("left+jump", () => X < -7.6f);  // off the back, into the fake station's area (x -9..-7)
            API.Character.OnStuck();            // the ramp's stuck check turns it ghost there
            Walk("right", () => X > -6.4f);
            // Ghost mode is switched off by hand before the take outside the fake station's area,
            // after which the fake station's rope must not be planted.
            API.Character.EnableGhostMode(false);
            Game.Input("take");
            var rope = (Alvitec.RopeSystem.Rope)Get(GameObject.Find("RepairStationFake").GetComponent<VehicleRepairStationFake>(), "rope");
            Assert.False(rope.IsPlanted());
        }

        /// <summary>Starts in the vehicle with the death screen's fades shortened; its panel.</summary>
        static GameObject StartWithAQuickDeathScreen()
        {
            Game.StartInVehicle();
            UIScreenGameOver screen = API.UIManager.GetDeathScreen();
            // The three death screen timings are shortened to 0.2, so a game over finishes within
            // the frame limits of the tests.
            Set(screen, "timeGameOverText", 0.2f, "timeGameOverBackground", 0.2f, "timeGameOverAfterBackground", 0.2f);
            return (GameObject)Get(screen, "panel");
        }

        [Fact]
        public void EmptyHealthEndsTheGameAndReloadsTheLatestSaveEachTime()
        {
            var panel = StartWithAQuickDeathScreen();
            // The motor is set to 80 before saving, so a reload can be recognised by that value
            // coming back.
            M(R.Motor).GetHealth().SetValue(80f);
            API.SaveManager.SaveGame();
            // The game waits until the save manager is idle again, so the save has finished before
            // any module is emptied.
            Assert.True(Game.RunUntil(() => API.SaveManager.GetState() == SaveManager.State.Idle, 300));

            // Two rounds check that a second game over also reloads the same save.
            for (int round = 0; round < 2; round++)
            {
                // This empties the health of every module; the death screen panel must then
                // appear.
                foreach (VehicleModule m in API.Vehicle.GetAllControls()) m.GetHealth().SetValue(0f);
                Assert.True(Game.RunUntil(() => panel.activeSelf, 200));
                Assert.True(Game.RunUntil(() => API.Vehicle != null && M(R.Motor).GetHealth().GetValue() == 80f, 300));   // in the game scenes loaded anew
                // The reloaded vehicle must have health above 0, so it does not end the game again
                // at once.
                Assert.True(Game.RunUntil(() => API.Vehicle.GetHealth().GetValue() > 0f, 120));
                Assert.Equal(100f, M(R.Cabine).GetHealth().GetValue());   // what the save point doesn't hold starts anew
                Assert.True(Game.RunUntil(() => !panel.activeSelf, 300));
            }
        }

        [Fact]
        public void AVehicleLeftBurningBurnsDownAndWithoutASavePointTheGameStartsOver()
        {
            var panel = StartWithAQuickDeathScreen();
            // The burnt vehicle is kept so that a new one can be told apart from it.
            Vehicle burnt = API.Vehicle;
            // Every module's fire grows and damages faster, so the vehicle burns down within 3000
            // steps.
            foreach (VehicleModule m in burnt.GetAllControls()) Set(m.GetFire(), "growSpeed", 30f, "damageFire", 30f, "damageFireBig", 30f);
            M(R.Motor).GetFire().SetFire(); // spreads to the modules beside it, front and back
            Assert.True(Game.RunUntil(() => panel.activeSelf, 3000));
            Assert.Contains("game over", FarLoneSails.Host.Scenes.MenuStatus());
            // ReferenceEquals compares identity; Unity's == would treat the destroyed old vehicle
            // as null. The loop waits for a different vehicle that exists and is ready.
            Assert.True(Game.RunUntil(() => !ReferenceEquals(API.Vehicle, burnt) && API.Vehicle != null && API.Vehicle.IsReady(), 3000));
            // In the new game the ramp starts at full health.
            Assert.Equal(100f, M(R.Ramp).GetHealth().GetValue());
            Assert.True(Game.RunUntil(() => !panel.activeSelf, 300));   // the death screen is gone from the new game
        }
    }
}
