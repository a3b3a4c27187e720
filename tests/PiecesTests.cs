/*
 * Tests single world pieces: the water wheel, the radio and its hook, the radio station antenna,
 * vehicle trigger zones, the position animation, the light flicker, wheel particles and the
 * particle colour blend. Scene tests start the game, teleport the character next to a piece, and
 * read or set its fields and events by name with SceneKit's Get, Set and Add. Standalone tests
 * reset EngineLoop, build GameObjects by hand and advance with EngineLoop.RunFrame or with
 * Game.RunUntil(() => false, n), which always runs exactly n frames because the condition never
 * holds. Some set FrameTime to fixedDeltaTime, so that each frame is one physics step.
 */
using System.Collections.Generic;
using Alvitec;
using Alvitec.AnimationSystem;
using Alvitec.FarLoneSails;
using Alvitec.Toolset;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using static FarLoneSails.Host.SceneKit;

#pragma warning disable 0618
namespace FarLoneSails.Tests
{
    public class PiecesTests
    {
        /// <summary>
        /// Returns the first active object of the type, or null when none exists.
        /// </summary>
        static T Find<T>() where T : Object => Object.FindObjectOfType<T>();
        /// <summary>
        /// Casts the named field to UnityEvent, so a field of another type fails the test with a
        /// cast exception.
        /// </summary>
        static UnityEvent Event(object owner, string field) => (UnityEvent)Get(owner, field);
        /// <summary>
        /// Looks a parameter up in the sound event's "parameters" dictionary, which throws if the
        /// name was never set.
        /// </summary>
        static float Param(FmodEvent e, string name) => ((Dictionary<string, float>)Get(e, "parameters"))[name];

        // the pieces lie behind the vehicle at x -13..-44
        static void StartAt(float x)
        {
            Game.Start();
            // Waits for the character and a ready vehicle before teleporting, because the teleport
            // needs the character to exist.
            Assert.True(Game.RunUntil(() => API.Character != null && API.Vehicle != null && API.Vehicle.IsReady()));
            API.Character.Teleport(new Vector3(x, 0.1f, 0f));
            // Ten frames let the character settle at its new x before the test's own input.
            Game.Input("none 10");
        }

        [Fact]
        public void WaterSpinsTheWheelToItsTargetRotationAndWithoutItTheWheelStops()
        {
            StartAt(-26f);
            var wheel = Find<ConstructionWaterWheel>();
            var sound = (FmodEvent)Get(wheel, "soundEvent");
            int first = 0, reached = 0;
            Event(wheel, "onFirstHit").AddListener(() => first++);
            Event(wheel, "onReachTargetRotation").AddListener(() => reached++);
            // Without water, a minute of frames gives no first hit.
            Game.Input("none 60");
            Assert.Equal(0, first);

            Game.Input("left 60"); // the jet's trigger (x -29) starts the water
            // The target rotation is signalled only once, after the single first hit.
            Assert.True(Game.RunUntil(() => reached == 1, 600));
            Assert.Equal(1, first);
            Assert.True(sound.IsPlaying());
            Assert.InRange(Param(sound, "ParameterRPM"), 0.2f, 1f);
            Assert.InRange(wheel.transform.eulerAngles.z, 180f, 271f); // 90 degrees clockwise

            ((ParticleSystem)Get(wheel.GetComponentInChildren<ParticleListener>(), "ps")).Stop();
            Assert.True(Game.RunUntil(() => !sound.IsPlaying(), 900));
            Assert.InRange(Param(sound, "ParameterRPM"), 0f, 0.01f);
            Assert.Equal(1, reached);
        }

        [Fact]
        public void ACarriedRadioPlaysTheSourcesMusicInsideAndNoiseOutside()
        {
            StartAt(-12f);
            // The radio is the check trigger's spawn object and starts inactive.
            var radio = (ItemRadio)Get(Find<TriggerRadioCheck>(), "spawnRadio");
            var source = Find<TriggerRadioSource>();
            FmodEvent music = source.GetMusic(), noise = (FmodEvent)Get(radio, "noiseSound");
            Assert.False(radio.gameObject.activeSelf);
            int on = 0, off = 0;
            Event(radio, "onTurnOn").AddListener(() => on++);
            Event(radio, "onTurnOff").AddListener(() => off++);

            Game.Input("left 90", "take"); // the check (x -15) brings the radio back: no other exists
            Assert.True(radio.gameObject.activeSelf);
            Assert.Equal(radio.GetComponent<Item>(), API.Character.GetHoldingItem());

            // Inside the source it turns on once, and the source's music is moved under the radio
            // and played.
            Game.Input("left 90"); // into the source (x -25..-21)
            Assert.Equal(1, on);
            Assert.True(music.IsPlaying());
            Assert.Equal(radio.transform, music.transform.parent);
            // The "soundOfSilence" achievement unlocks on entering the source with the radio.
            Assert.True(((Achievement)Get(API.AchievementManager, "soundOfSilence")).GetUnlocked());

            // Leaving turns it off once; noise plays while it is carried, and within 120 frames
            // the music is back under the source and stopped.
            Game.Input("left 130"); // out: noise while carried, the music fades out
            Assert.Equal(1, off);
            Assert.True(noise.IsPlaying());
            Assert.True(Game.RunUntil(() => music.transform.parent == source.transform, 120));
            Assert.False(music.IsPlaying());
        }

        [Fact]
        public void TheRadioTakenOffTheHookAndDroppedBackIsHookedAgain()
        {
            StartAt(-12f);
            int hooked = 0;
            Event(Find<ItemHook>(), "onHook").AddListener(() => hooked++);
            Game.Input("left 90", "take", "right 80", "take", "none 60"); // the radio from x -17 dropped on the hook (x -13)
            Assert.Equal(1, hooked);
            // Picked up and dropped at the same spot, it is hooked a second time, so the count
            // goes to 2.
            Game.Input("take", "none 20", "take", "none 60"); // taken off, dropped at the same spot
            Assert.Equal(2, hooked);
        }

        [Fact]
        public void TheAntennaAngleGivesTheSignalNeedleAndCorrectRange()
        {
            StartAt(-32f);
            var station = Find<ConstructionRadioStation>();
            // The platform's z rotation drives the signal; the needle transform and the first
            // needle parameter's sound show it.
            Transform platform = (Transform)Get(station, "rotationPlatform"), needle = (Transform)Get(station, "signalNeedle");
            FmodEvent sound = ((FmodEventParameter[])Get(station, "parameterNeedles"))[0].GetSource();
            var events = new List<string>();
            Event(station, "onCorrectRangeEnter").AddListener(() => events.Add("enter"));
            Event(station, "onCorrectRangeExit").AddListener(() => events.Add("exit"));

            Game.Input("left 60"); // x -34: check starts, antenna turns -60 -> 0
            Assert.True(Game.RunUntil(() => events.Contains("enter"), 300));
            Game.Input("none 60");
            // Sixty more frames still end on "enter", so the range is not left while the antenna
            // settles.
            Assert.Equal("enter", events[events.Count - 1]);

            // Sets the platform angle directly, runs three frames, then checks Signal to three
            // decimals, the needle's z to one, and exactly the events raised since the clear, in
            // order.
            void Angle(float z, float signal, float needleZ, params string[] evt)
            {
                events.Clear();
                platform.localEulerAngles = new Vector3(0f, 0f, z);
                Game.Input("none 3");
                Assert.Equal(signal, Param(sound, "Signal"), 3);
                Assert.Equal(needleZ, needle.eulerAngles.z, 1);
                Assert.Equal(evt, events);
            }
            // -49.5 degrees gives signal 0.5 and needle 33.75 and leaves the range.
            Angle(-49.5f, 0.5f, 33.75f, "exit");
            // 120 degrees holds the signal at 1 and the needle at 270 and raises nothing, as the
            // range is already left.
            Angle(120f, 1f, 270f);   // clamped
            Angle(10f, 0f, 352.5f, "enter"); // the limit is inside

            platform.localEulerAngles = Vector3.zero;
            Game.Input("right 60"); // back through: the toggle turns it out again
            Assert.True(Game.RunUntil(() => events.Contains("exit"), 300));
            Game.Input("none 120");
            // After the way back the platform is again near -60 degrees, read through MathTool as
            // a signed angle.
            Assert.InRange(MathTool.GetNonGimbalEulerAxisRotation(platform.localEulerAngles.z), -62f, -58f);
        }

        [Fact]
        public void TriggersHandOnEachRigidbodyInAndOutAndInOnceModeFireOneEnterAndOneExit()
        {
            EngineLoop.Reset();
            // One frame per physics step, so the few frames after each move reach the trigger
            // callbacks.
            EngineLoop.FrameTime = Time.fixedDeltaTime;
            // Each zone is a trigger box with a TriggerProxy and then the component under test,
            // all at the origin unless moved.
            T Zone<T>() where T : MonoBehaviour
            {
                var zone = new GameObject("Zone");
                zone.AddComponent<BoxCollider>().isTrigger = true;
                zone.AddComponent<TriggerProxy>();
                return zone.AddComponent<T>();
            }
            var vehicle = Zone<TriggerVehicle>();
            // The ground zone runs in once mode, so it reports its enter only the first time.
            var ground = Set(Zone<TriggerGroundType>(), "triggerOnce", true);
            var trace = new List<string>();
            Event(vehicle, "onEnterVehicle").AddListener(() => trace.Add("in"));
            Event(vehicle, "onExitVehicle").AddListener(() => trace.Add("out"));
            Event(ground, "onEnterVehicle").AddListener(() => trace.Add("ground in"));
            Event(ground, "onExitVehicle").AddListener(() => trace.Add("ground out"));
            // A kinematic box 0.4 wide, standing for one part of the vehicle.
            Rigidbody Part(float x)
            {
                var part = new GameObject("Part");
                part.AddComponent<BoxCollider>().size = Vector3.one * 0.4f;
                var body = part.AddComponent<Rigidbody>();
                body.isKinematic = true;
                Move(body, x);
                return body;
            }
            // Moves both the transform and the body, then runs three frames so that physics sees
            // the move before the trace is read.
            void Move(Rigidbody body, float x)
            {
                body.transform.position = new Vector3(x, 0f, 0f);
                body.position = body.transform.position;
                Game.RunUntil(() => false, 3);
            }
            Rigidbody front = Part(0.2f), back = Part(-0.2f);
            // Two parts in give one "in" per zone, so a zone reports the vehicle and not each
            // part.
            Assert.Equal(new[] { "in", "ground in" }, trace);

            // switched off inside, the vehicle's parts are gone from the zone; on again, they come in again
            trace.Clear();
            front.gameObject.SetActive(false);
            back.gameObject.SetActive(false);
            Game.RunUntil(() => false, 3);
            front.gameObject.SetActive(true);
            back.gameObject.SetActive(true);
            Game.RunUntil(() => false, 3);
            // Disabled parts leave both zones; enabled again they re-enter only the normal zone,
            // since the ground zone's once enter is spent.
            Assert.Equal(new[] { "out", "ground out", "in" }, trace);

            // a zone in once mode gives its exit when the last part has left, then nothing more
            var once = Set(Zone<TriggerVehicle>(), "triggerOnce", true);
            once.transform.position = new Vector3(10f, 0f, 0f);
            Event(once, "onEnterVehicle").AddListener(() => trace.Add("once in"));
            Event(once, "onExitVehicle").AddListener(() => trace.Add("once out"));
            trace.Clear();
            // At 10, front first, the pair enters the once zone and then fully leaves the first;
            // at 15 it leaves the once zone; the second round raises nothing.
            foreach (float x in new[] { 10f, 15f, 10f, 15f })
            {
                Move(front, x + 0.2f);
                Move(back, x - 0.2f);
            }
            Assert.Equal(new[] { "once in", "out", "once out" }, trace);   // the first zone left on the way
        }

        /// <summary>
        /// A speed source that doubles the base speed and has no work to do on activation.
        /// </summary>
        sealed class DoubleSpeed : AnimationSpeedSource
        {
            protected override void OnActivate() { }
            protected override void OnDeactivate() { }
            public override float GetSpeed(float baseSpeed) => 2f * baseSpeed;
        }

        [Fact]
        public void EaseInLoopAndEaseOutRunInTurnAtTheirCurvesAndSpeeds()
        {
            EngineLoop.Reset();
            EngineLoop.FrameTime = Time.fixedDeltaTime;
            var go = new GameObject("Animated");
            var a = go.AddComponent<AnimationPosition>();
            a.axis = Vector3.right;
            var trace = new List<string>();
            var xs = new List<float>();
            // Each stage lasts 0.5 s at speed 0.1 and traces its enter and exit; each exit also
            // records x.
            foreach (var (name, s) in new[] { ("in", a.easeIn), ("loop", a.loop), ("out", a.easeOut) })
            {
                s.time = 0.5f;
                s.speed = 0.1f;
                s.enterEvents.AddListener(() => trace.Add(name + "+"));
                s.exitEvents.AddListener(() => { trace.Add(name + "-"); xs.Add(go.transform.position.x); });
            }
            // One frame before the first trigger so the component is running.
            EngineLoop.RunFrame();
            // Runs frames until a new exit is recorded and the last one is "out-", and returns the
            // distance moved; the || short-circuits, so trace is only indexed once an exit added
            // to it.
            float Run()
            {
                float start = go.transform.position.x;
                for (int n = xs.Count; xs.Count == n || trace[trace.Count - 1] != "out-";) EngineLoop.RunFrame();
                return go.transform.position.x - start;
            }

            a.Trigger();
            float forward = Run();
            Assert.Equal(new[] { "in+", "in-", "loop+", "loop-", "out+", "out-" }, trace);
            float easeIn = xs[0], loop = xs[1] - xs[0], easeOut = xs[2] - xs[1];
            // The range allows 25 to 27 steps of 0.1 over the 0.5 s loop.
            Assert.InRange(loop, 2.5f, 2.7f); // 0.1 per step
            // The easing curves average half speed, so each ease stage covers about half the
            // loop's distance.
            Assert.InRange(easeIn / loop, 0.45f, 0.55f); // curve 0 -> 1
            Assert.InRange(easeOut / loop, 0.45f, 0.55f); // 1 -> 0

            a.Trigger(true);
            // Triggered in reverse, the run moves back the same distance, so the two sum to zero.
            Assert.Equal(0f, forward + Run(), 2);

            a.speedSource = go.AddComponent<DoubleSpeed>();
            a.Trigger();
            Assert.Equal(2f * forward, Run(), 2);

            // A loop time of 0 keeps the loop stage running until EaseOut is called.
            a.loop.time = 0f; // endless
            a.Loop();
            Game.RunUntil(() => false, 60);
            Assert.Equal(AnimationStateType.Loop, a.state);
            a.EaseOut();
            Run();
            Assert.Equal(AnimationStateType.Idle, a.state);

            // A spent once-mode ease-in blocks the new trigger, so x stays where it was.
            a.easeIn.triggerOnce = true; // ran already
            float x0 = go.transform.position.x;
            a.Trigger();
            Game.RunUntil(() => false, 30);
            Assert.Equal(x0, go.transform.position.x);
        }

        [Fact]
        public void AFlickerLoopStoppedByDeactivationStartsAgainOnActivate()
        {
            EngineLoop.Reset();
            var go = new GameObject("FrontLight");
            var light = go.AddComponent<Light>();
            var flicker = go.AddComponent<AnimationLightFlicker>();
            // True when, within 600 frames, the light dims below 0.9 and then within 60 frames is
            // back at full 1.
            bool Flickers() => Game.RunUntil(() => light.intensity < 0.9f, 600) && Game.RunUntil(() => light.intensity == 1f, 60);

            flicker.Activate();
            Assert.True(Flickers());
            go.SetActive(false);
            // Turning the object off stops the loop, and Activate must start it again.
            go.SetActive(true);
            flicker.Activate();
            Assert.True(Flickers());

            // The component stays off for 400 frames before it is enabled and activated again.
            flicker.enabled = false;
            Game.RunUntil(() => false, 400); // past the longest wait (6 s)
            flicker.enabled = true;
            flicker.Activate();
            Assert.True(Flickers());
        }

        [Fact]
        public void WheelParticlesScaleTheirCurvesWithTheRpmAndFadeTheirAlpha()
        {
            EngineLoop.Reset();
            var go = new GameObject("Splash");
            // The object stays inactive until the fields are set, so the components' enable-time
            // code sees them.
            go.SetActive(false);
            var ps = go.AddComponent<ParticleSystem>();
            var main = ps.main;
            main.startSpeed = new ParticleSystem.MinMaxCurve { mode = ParticleSystemCurveMode.Curve, curve = Curve(1, 2) };
            main.startSize = new ParticleSystem.MinMaxCurve { mode = ParticleSystemCurveMode.TwoCurves, curveMin = Curve(1, 1), curveMax = Curve(2, 2) };
            var splash = Set(new DynamicParticleSystem(), "particleSystem", ps, "speedCurve", Curve(), "sizeCurve", Curve(), "emissionCurve", Curve());
            var wheel = Add<VehicleMotorWheelParticleSystem>(go, "splashParticles", new[] { splash });
            go.SetActive(true);

            // At 25 of 50 rpm the curves are halved: speed end 2 to 1, size max 2 to 1, size min 1
            // to 0.5.
            wheel.UpdateVelocity(25f); // half the most rpm (50)
            wheel.Activate();
            Assert.Equal(1f, ps.main.startSpeed.curve.Evaluate(1f), 3);
            Assert.Equal(1f, ps.main.startSize.curveMax.Evaluate(0f), 3);
            Assert.Equal(0.5f, ps.main.startSize.curveMin.Evaluate(0f), 3);
            wheel.UpdateVelocity(50f);
            Game.RunUntil(() => false, 15); // the next update after 0.2 s
            Assert.Equal(2f, ps.main.startSpeed.curve.Evaluate(1f), 3);
            Assert.Equal(1f, ps.main.startSpeed.curve.Evaluate(0f), 3);

            wheel.SetAlpha(0f); // over 6 s
            Game.RunUntil(() => false, 15);
            // Fifteen frames into the 6 s fade the alpha is still above 0.9; after 360 more it is
            // near 0.
            Assert.InRange(ps.main.startColor.color.a, 0.9f, 1f);
            Game.RunUntil(() => false, 360);
            Assert.InRange(ps.main.startColor.color.a, 0f, 0.05f);
        }

        [Fact]
        public void TheWreckageColorChangeBlendsTheParticlesOverItsTransition()
        {
            EngineLoop.Reset();
            var go = new GameObject("Wheel");
            go.SetActive(false);
            var ps = go.AddComponent<ParticleSystem>(); // white
            // A 2 s blend from the default white to black.
            var change = Set(new ParticleColorAlteration(), "targetColor", Color.black, "particleSystems", new[] { ps }, "transitionDuration", 2f);
            var changer = Add<ParticleColorChanger>(go, "colorAlters", new[] { change });
            go.SetActive(true);
            Game.RunUntil(() => false, 2);

            changer.StartColorBlend();
            Game.RunUntil(() => false, 60);
            // Partway through the blend the red channel is about half.
            Assert.InRange(ps.main.startColor.color.r, 0.35f, 0.65f);
            Game.RunUntil(() => false, 75);
            Assert.Equal(Color.black, ps.main.startColor.color);
        }
    }
}
