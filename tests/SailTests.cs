using Alvitec.FarLoneSails;
using FarLoneSails.Host;
using UnityEngine;
using Xunit;

namespace FarLoneSails.Tests
{
    public class SailTests
    {
        /// <summary>
        /// The sail is read fresh on every use, because loading or restarting a game replaces the
        /// vehicle and its modules.
        /// </summary>
        static VehicleSail Sail => API.Vehicle.modules.sail;
        /// <summary>
        /// The state is a non-public field of the sail, so it is read by name through SceneKit.
        /// </summary>
        static VehicleSailState State => (VehicleSailState)SceneKit.Get(Sail, "state");

        /// <summary>Starts the game and waits for the ready vehicle in the first zone's tail wind (+4).</summary>
        static void Start()
        {
            Game.Start();
            // The wind is checked against 3.99 rather than exactly 4 so that float rounding of the
            // zone's wind does not stall the wait.
            Assert.True(Game.RunUntil(() => API.Vehicle != null && API.Vehicle.IsReady() && API.WeatherSystem.GetWindSpeed() >= 3.99f));
        }

        [Fact]
        public void PushingTheLeverOpensTheSailAndTheTailWindDrivesTheVehicleWithoutEnergy()
        {
            Start();
            float x = API.Vehicle.GetFront().transform.position.x, energy = API.Vehicle.modules.motor.GetEnergy().GetValue();
            Assert.Equal(VehicleSailState.Closed, State);
            Game.Input("left 120");
            Assert.Equal(VehicleSailState.Open, State);
            Game.Input("none 120");
            Assert.True(API.Vehicle.modules.motor.GetSpeed() > 2f);
            Assert.True(API.Vehicle.GetFront().transform.position.x > x + 1f);
            // Exact equality is intended: the sail alone must move the vehicle without drawing any
            // motor energy.
            Assert.Equal(energy, API.Vehicle.modules.motor.GetEnergy().GetValue());
        }

        [Fact]
        public void TheWindScalesTheForceAndAHeadWindHurtsThePushedSailAndDrivesBackwards()
        {
            Start();
            API.WeatherSystem.SetWindSpeed(5f);
            // The multiplier does not grow linearly with the wind: 5 gives 1.15, but 20 gives 2.3
            // rather than 4.6.
            Assert.Equal(1.15f, Sail.GetWindMultiplier(), 3);
            API.WeatherSystem.SetWindSpeed(20f);
            Assert.Equal(2.3f, Sail.GetWindMultiplier(), 3);

            // scene events: the automatic push (at least minSpeed 0.3) by-passed to the scene's listener (VehicleSailEvents)
            API.WeatherSystem.SetWindSpeed(5f);
            var events = Object.FindObjectOfType<VehicleSailEvents>();
            var automatic = Object.FindObjectOfType<VehicleSailAutomaticForce>();
            float byPass = 0f;
            ((UnityEngine.Events.UnityEvent<float>)SceneKit.Get(events, "byPassForceFloat")).AddListener(f => byPass = f);
            // The listener must be attached before the automation starts, or the first push goes
            // to the vehicle instead.
            events.SetByPass(true);
            events.AddByPassListener();
            automatic.StartAutomation();
            Game.Input("none 5");
            // This is the minimum speed 0.3 times the wind multiplier 1.15 at wind 5, so 0.3 ×
            // 1.15 = 0.345.
            Assert.Equal(0.345f, byPass, 3);
            automatic.StopAutomation();
            // The bypass is switched off again so that the pushes below reach the real sail.
            events.SetByPass(false);

            // head wind: no multiplier forwards; a pushed sail loses health and drives the vehicle backwards
            API.WeatherSystem.SetWindSpeed(-4f);
            Assert.Equal(0f, Sail.GetWindMultiplier());
            // Passing true returns the backward multiplier, which is negative in a head wind,
            // while the forward one stays at 0.
            Assert.Equal(-0.2f, Sail.GetWindMultiplier(true), 3);
            bool damage = false;
            Sail.onSailDamage += on => damage = on;
            Sail.Move(0.05f);
            // A push of only 0.05 must not cost any health, so exactly 100 is expected here.
            Assert.Equal(100f, Sail.GetHealth().GetValue());
            // 120 frames of a full push are enough to raise the damage event and to pull the speed
            // below -0.2.
            for (int i = 0; i < 120; i++)
            {
                Sail.Move(1f);
                EngineLoop.RunFrame();
            }
            Assert.True(damage);
            // The bounds leave room for frame timing: the damage per frame is not fixed here.
            Assert.InRange(Sail.GetHealth().GetValue(), 60f, 90f);
            Assert.True(API.Vehicle.modules.motor.GetSpeed() < -0.2f);

            // a storm head wind breaks the fully pushed sail at once
            API.WeatherSystem.SetWindSpeed(-7f);
            // At wind -7 a single full push must break the sail, without any frames running in
            // between.
            Sail.Move(1f);
            Assert.Equal(VehicleModuleHealth.State.Broken, Sail.GetHealth().GetState());
        }

        [Fact]
        public void TheLeverHooksAtTheEndAndLetsGoWhenPushedAgainOrWhenTheCharacterIsFarAway()
        {
            Start();
            Game.Input("left 120");
            Assert.True(Sail.IsHooked());
            Game.Input("none 120");
            // The hook must hold after the lever is released, or the sail would slide shut.
            Assert.True(Sail.IsHooked());
            Assert.Equal(VehicleSailState.Open, State);

            // pushing again unhooks; released, the lever slides back and the sail closes
            Game.Input("left 2", "none 150");
            // The 150 frames give the released lever time to slide back until the sail reads
            // Closed.
            Assert.False(Sail.IsHooked());
            Assert.Equal(VehicleSailState.Closed, State);

            // hooked again, then the character is left far behind on the ground: the hook lets go, the sail closes
            Game.Input("left 120", "none 10");
            Assert.True(Sail.IsHooked());
            // The character is unparented first, so that no parent transform carries it along with
            // the vehicle.
            API.Character.transform.SetParent(null);
            // It is placed 10 behind the pivot and just above the ground.
            API.Character.transform.position = new Vector3(API.Vehicle.GetPivot().position.x - 10f, 0.1f, 0f);
            Assert.True(Game.RunUntil(() => !Sail.IsHooked(), 60));
            Assert.True(Game.RunUntil(() => State == VehicleSailState.Closed, 180));
        }

        [Fact]
        public void ADefectOrBlockedSailClosesByItself()
        {
            Start();
            Game.Input("left 120");
            Assert.True(Sail.IsOpen());
            // 75 damage leaves 25 health, which must close and unhook the sail by itself in the
            // same call.
            Sail.GetHealth().ReduceValue(75f, false);
            Assert.Equal(VehicleSailState.Closed, State);
            Assert.False(Sail.IsHooked());

            // repaired and opened again: a scene's BlockSail snaps it shut with a hit
            Game.Input("none 150");
            // The sail is repaired only after the lever has had 150 frames to slide back, so the
            // next open starts from Closed.
            Sail.GetHealth().SetValue(100f);
            Game.Input("left 120");
            Assert.True(Sail.IsOpen());
            // The hit from BlockSail is expected to cost roughly 20 to 30 health out of 100.
            Object.FindObjectOfType<VehicleControl>().BlockSail(true);
            Game.Input("none 2");
            Assert.Equal(VehicleSailState.Closed, State);
            Assert.InRange(Sail.GetHealth().GetValue(), 70f, 80f);
        }
    }
}
