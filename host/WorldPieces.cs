// The world pieces behind the vehicle (the character walks left to them): item hook, radio with its music source and
// check, water wheel under a water jet, radio station antenna with camera zoom, wheel station, gate; on the vehicle a ladder
// (ParentProxy) and a fan spinning with the vehicle's speed; the quality listener with the antialiasing switch.
// The help overlays, an explosive barrel on the vehicle and the track's end.
#pragma warning disable 0618
using Alvitec;
using Alvitec.AnimationSystem;
using Alvitec.FarLoneSails;
using Alvitec.RigidbodyParentSystem;
using Alvitec.Toolset;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.PostProcessing;
using static FarLoneSails.Host.SceneKit;

namespace FarLoneSails.Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Each call adds one listener that logs the text. Earlier listeners stay.
        /// </summary>
        static void PieceLog(object owner, string field, string text) => On(owner, field, () => Debug.Log(text));

        /// <summary>A trigger for the character's body (a TriggerVehicle counting its rigidbody): enter/exit call the scene's events.</summary>
        static void PieceArea(string name, Transform parent, float x, float w, UnityAction enter, UnityAction exit = null)
        {
            GameObject go = Box(name, parent, x, 1f, w, 2f, LeverLayer, true);
            Add<TriggerProxy>(go, "layers", 1 << CharacterLayer);
            OnVehicle(go, enter, exit);
        }

        /// <summary>A wheel station animation's state: logged when it starts, the station usable again when it ends.</summary>
        static void StationStep(AnimationBaseState state, string text, ConstructionWheelStation station)
        {
            // Creates missing events so AddListener cannot hit null. Existing events and their
            // listeners are kept.
            state.onStart ??= new UnityEvent();
            state.onEnd ??= new UnityEvent();
            // A null text skips the log, so only the Right side logs each step once.
            if (text != null) state.onStart.AddListener(() => Debug.Log("WheelStation: " + text));
            // Every end reactivates the station, logged or not.
            state.onEnd.AddListener(station.Activate);
        }

        static partial void WorldPieces(GameObject world)
        {
            Transform p = Obj("Pieces", world.transform).transform;
            Vehicle vehicle = world.GetComponentInChildren<Vehicle>(true);
            // Find looks only at direct children. Without "Character", .gameObject throws.
            GameObject character = world.transform.Find("Character").gameObject;
            var help = Add<UIControl>(Obj("UIControl", p));     // the scene's UI control: its help calls go to the UX screen

            // Item hook (x -13): an item dropped onto its low trigger hangs at the hook above until it is taken
            GameObject hookGo = Box("ItemHook", p, -13f, 0.3f, 1f, 0.6f, GroundLayer, true);
            var hook = Add<ItemHook>(hookGo, "hookPos", Obj("HookPos", hookGo.transform, 0f, 1.2f));
            // Routes the trigger to this hook, for colliders on the item layer only.
            Add<TriggerProxy>(hookGo, "target", hook, "layers", 1 << ItemLayer);
            PieceLog(hook, "onHook", "ItemHook: item hooked");
            PieceLog(hook, "onUnhook", "ItemHook: item unhooked");

            // Radio (x -17): missing until the character passes the radio check (x -15), which brings it back when no other radio exists.
            // Carried into the radio source (x -25..-21) it takes over the source's music with a fade; outside, noise plays while carried.
            Item radioItem = FuelItem(p, "Radio", -17f, 0.3f);
            var radio = Add<ItemRadio>(radioItem.gameObject, "item", radioItem, "itemSaver", Add<ItemSaver>(radioItem.gameObject, "saveId", "Radio"),
                "noiseSound", Add<FmodEvent>(Obj("Noise", radioItem.transform), "eventPath", "event:/Radio/Noise"));
            // Listens on the ground layer, where the radio source box lies.
            Add<TriggerProxy>(radioItem.gameObject, "target", radio, "layers", 1 << GroundLayer);
            Transform shadow = Add<ItemMimic>(Obj("RadioShadow", p), "targetItem", radioItem).transform; // follows the radio
            On(radio, "onTurnOn", () => Debug.Log("Radio: on, its shadow at x " + shadow.position.x.ToString("F1")));
            PieceLog(radio, "onTurnOff", "Radio: off");
            // Runs after the log listener added above, in the order added.
            On(radio, "onTurnOn", radio.TriggerAchievement);
            GameObject source = Box("RadioSource", p, -23f, 1f, 4f, 2f, GroundLayer, true);
            Add<TriggerRadioSource>(source, "musicSource", Add<FmodEvent>(Obj("Music", source.transform), "eventPath", "event:/Music/Radio"),
                "playFadeTime", 1f, "stopFadeTime", 1f);
            var check = Add<TriggerRadioCheck>(Obj("RadioCheck", p), "spawnRadio", radio);
            // Checked on every entry. The log reads activeSelf after the check.
            PieceArea("RadioCheckArea", p, -15f, 1f, () =>
            {
                check.CheckRadio();
                Debug.Log("RadioCheck: radio " + (radio.gameObject.activeSelf ? "present" : "missing"));
            });
            // Switched off only after all its components are set, so it starts missing until the
            // check restores it.
            radioItem.gameObject.SetActive(false);

            // Water wheel (x -30, y 3.5) under a water jet pointing down; the jet starts when the character comes near (x -29)
            GameObject wheel = Obj("WaterWheel", p, -30f, 3.5f);
            var ww = Add<ConstructionWaterWheel>(wheel, "targetRotation", 90f, "decelerationStart", 0.5f, "initialRotationBoost", 20f);
            FmodParts(ww, "WaterWheel");
            PieceLog(ww, "onFirstHit", "WaterWheel: first water hit");
            PieceLog(ww, "onReachTargetRotation", "WaterWheel: target rotation reached");
            GameObject paddles = Box("Paddles", wheel.transform, 0f, 0f, 1.5f, 1.5f, GroundLayer);
            var water = Add<ParticleSystem>(Obj("Water", p, -30f, 6f));
            // Emission runs along local +z, and 90 degrees about x turns that to -y: the jet
            // points down.
            water.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            // main and collision are module handles. Setting properties on these copies still
            // writes to the particle system.
            var main = water.main;
            main.playOnAwake = false;
            // At 5 m/s over 1 s, particles travel about 5 m, past the wheel 2.5 m below the jet.
            main.startSpeed = 5f;
            main.startLifetime = 1f;
            var collision = water.collision;
            collision.enabled = true;
            // Without collision messages, the forwarder on the paddles gets no particle hits and
            // the wheel never turns.
            collision.sendCollisionMessages = true;
            Add<ParticleCollisionForwarder>(paddles);
            On(Add<ParticleListener>(paddles, "ps", water, "relevantGO", paddles), "onCollision", ww.OnWaterHitInDirection);
            // Each entry plays the jet again.
            PieceArea("WaterWheelArea", p, -29f, 1f, water.Play);

            // Radio station (x -34): the character's arrival starts the signal check and zooms the camera; each arrival turns
            // the antenna platform 60 degrees (toggle: into the correct range -10..10 from -60, then back out)
            Transform st = Obj("RadioStation", p, -34f, 0f).transform;
            Transform platform = Obj("Platform", st, 0f, 2.5f).transform;
            // Starts at -60, outside the correct range -10..10.
            platform.localEulerAngles = new Vector3(0f, 0f, -60f);
            FmodEvent needleSound = Add<FmodEvent>(Obj("NeedleSound", st), "eventPath", "event:/RadioStation/Needle");
            var station = Add<ConstructionRadioStation>(st.gameObject, "correctAngleRange", new Vector2(-10f, 10f), "rotationPlatform", platform,
                "signalNeedle", Obj("Needle", st, 1f, 2f).transform,
                "parameterNeedles", new[] { Set(needleSound.gameObject.AddComponent<FmodEventParameter>(), "source", needleSound, "parameterName", "Signal") });
            PieceLog(station, "onCorrectRangeEnter", "RadioStation: signal in the correct range");
            PieceLog(station, "onCorrectRangeExit", "RadioStation: signal out of range");
            AnimationRotate Turn(string name, float dir)
            {
                var a = Add<AnimationRotate>(Obj(name, st), "target", platform, "axis", new Vector3(0f, 0f, dir), "easeIn.time", 2f, "easeIn.speed", 0.5f, "easeIn.curve", Curve(1f, 1f));
                a.easeIn.exitEvents.AddListener(() => Debug.Log("RadioStation: antenna turned to " + MathTool.GetNonGimbalEulerAxisRotation(platform.localEulerAngles.z).ToString("F0")));
                return a;
            }
            var toggle = Add<ToggleAnimationEaseInOut>(st.gameObject, "first", Turn("TurnIn", 1f), "second", Turn("TurnOut", -1f));
            var zoom = Add<CameraZoom>(st.gameObject, "targetTransform", Obj("ZoomTarget", st, 0f, 4f).transform, "movementCurve", Curve(),
                "rotationCurve", Curve(), "duration", 1f);
            PieceLog(zoom, "onZoomIn", "CameraZoom: zoom in");
            PieceLog(zoom, "onFinishZoomIn", "CameraZoom: at target");
            PieceLog(zoom, "onZoomOut", "CameraZoom: zoom out");
            // Captured by the lambda: the check starts on the first arrival only, while turning
            // and zooming happen on every arrival.
            bool checking = false;
            PieceArea("RadioStationArea", p, -34f, 1f, () =>
            {
                if (!checking) station.StartCheck();
                checking = true;
                toggle.ToggleEaseIn();
                zoom.Activate();
                help.ShowHelpZoomIn(true);
            }, () => help.ShowHelpZoomIn(false));

            // Wheel station (x -40..-36): active while the character is at it; the attacher lever (x -37) moves the attachers
            // up/down, the wheel lever (x -39) detaches/attaches the wheels; each animation's end makes the station usable again
            Transform ws = Obj("WheelStation", p, -38f, 0f).transform;
            var wheelStation = Add<ConstructionWheelStation>(ws.gameObject);
            // Right wheels sit 1 m right of the station, left wheels 1 m left.
            foreach (var (side, x) in new[] { ("Right", 1f), ("Left", -1f) })
            {
                Transform newWheel = Obj("NewWheel" + side, ws, x, 1.5f).transform, fake = Obj("FakeWheel" + side, ws, x, 0.3f).transform;
                // The attacher drops 1 m in 0.5 s, then rises back in 0.5 s.
                var states = new[] { new AnimationFollowCurve.FollowState { duration = 0.5f, y = Curve(0f, -1f) },
                    new AnimationFollowCurve.FollowState { duration = 0.5f, y = Curve(-1f, 0f) } };
                var attacher = Add<AnimationFollowCurve>(Obj("Attacher" + side, ws, x, 2.5f), "states", states);
                Set(wheelStation, "fakeWheel" + side, fake, "animationAttacher" + side, attacher);
                foreach (string n in new[] { "detachFromLeg", "attachToLeg", "detachFromAlvitec", "attachToAlvitec", "hiccupNoWheels", "hiccupWheelsCollide" })
                {
                    // detachFromAlvitec moves the fake wheel, the hiccups move the attacher, and
                    // the rest move the new wheel.
                    Transform target = n == "detachFromAlvitec" ? fake : n.StartsWith("hiccup") ? attacher.transform : newWheel;
                    // Offsets use local positions taken at build time. For the right new wheel at
                    // (1, 1.5), detachFromLeg goes to (1, 0.5) and attachToLeg to (1, 2.5).
                    // Hiccups stay in place.
                    Vector3 pos = target.localPosition + (n.StartsWith("detach") ? Vector3.down : n.StartsWith("attach") ? Vector3.up : Vector3.zero);
                    var a = Add<AnimationFixedPosition>(Obj(n + side, ws), "target", target, "position", pos, "state.duration", 0.5f);
                    // Field names gain the side, e.g. "attachToLegRight".
                    Set(wheelStation, n + side, a);
                    StationStep((AnimationBaseState)Get(a, "state"), side == "Right" ? n : null, wheelStation);
                    // the new wheels on the vehicle switch the motor upgrade on
                    if (n == "attachToAlvitec" && side == "Right") On(Get(a, "state"), "onEnd", () =>
                    {
                        vehicle.modules.motorUpgrade.SetActive(true);
                        Debug.Log("MotorUpgrade: active " + vehicle.modules.motorUpgrade.IsActive());
                    });
                }
                StationStep(states[0], side == "Right" ? "attacher down" : null, wheelStation);
                StationStep(states[1], side == "Right" ? "attacher up" : null, wheelStation);
            }
            // Width 4 around -38 covers -40..-36. Leaving deactivates the station.
            PieceArea("WheelStationArea", p, -38f, 4f, wheelStation.Activate, wheelStation.Deactivate);
            // Entry only: each step onto the lever changes the position once, and leaving does
            // nothing.
            PieceArea("AttacherLever", p, -37f, 0.4f, wheelStation.ChangePosition);
            PieceArea("WheelLever", p, -39f, 0.4f, wheelStation.Interact);

            // Gate (x -44): an obstacle that slides up (AnimationMoveTowards) when the character comes (x -42) and is then switched off
            GameObject gate = Box("Gate", p, -44f, 1.5f, 0.5f, 3f, GroundLayer);
            gate.AddComponent<MeshRenderer>();
            var obstacle = Add<ConstructionObstacle>(gate);
            var mover = Add<AnimationMoveTowards>(gate, "endPos", new Vector3(-44f, 4.5f, 0f), "speed", 3f);
            PieceLog(mover, "onMoveStart", "Gate: opening");
            // The obstacle is switched off only when the gate reaches its top.
            On(mover, "onEndPos", () => { obstacle.SetActive(false); Debug.Log("Gate: open, obstacle active " + obstacle.IsActive()); });
            PieceArea("GateArea", p, -42f, 1f, mover.Move);

            // Barrier (x 80) on the track ahead: the vehicle's parts entering the trigger just in front of it hit the construction
            // (a hard one stops the vehicle as a wall); the hit breaks the barrier (switched off) so the vehicle can go on
            GameObject barrier = Box("Barrier", p, 80f, 1.5f, 0.5f, 3f, GroundLayer);
            barrier.AddComponent<MeshRenderer>();
            var barrierObstacle = Add<ConstructionObstacle>(barrier);
            GameObject hit = Box("HitTrigger", barrier.transform, -0.5f, 0f, 1f, 3f, GroundLayer, true);
            Add<TriggerProxy>(hit, "layers", 1 << FloorLayer);
            // triggerOnce: the hit is applied once. The hardness is read while the obstacle is
            // still active, before it is broken.
            On(Add<TriggerVehicle>(hit, "triggerOnce", true), "onEnterVehicle", () =>
            {
                vehicle.OnHitConstruction(1f, barrierObstacle.IsHard());
                barrierObstacle.SetActive(false);
                Debug.Log("Barrier: hit, broken, obstacle active " + barrierObstacle.IsActive());
            });

            // On the vehicle: a ladder behind the back part carries the character standing at it with the back's velocity (ParentProxy),
            // and a fan on the front part that eases in, loops and eases out with the vehicle's moves at its speed (AnimationSpeedVehicle)
            Transform back = vehicle.GetBack().gameObject.transform, front = vehicle.GetFront().gameObject.transform;
            // The ladder carries with the back's Rigidbody.
            var proxy = Add<ParentProxy>(Obj("Ladder", back), "parent", back.GetComponent<Rigidbody>());
            // The character is added on entry and removed on exit.
            PieceArea("LadderArea", back, -3.4f, 0.8f, () => { proxy.AddChild(character); Debug.Log("Ladder: carrying the character"); },
                () => { proxy.RemoveChild(character); Debug.Log("Ladder: character let go"); });
            GameObject fan = Obj("Fan", front, 0f, 3f);
            var fanSpeed = Add<AnimationSpeedVehicle>(fan, "triggerBySource", true, "multiplier", 0.5f);
            // Loop time 0 with ease in and out of 1 s each.
            var fanRotate = Add<AnimationRotate>(fan, "axis", new Vector3(0f, 0f, -1f), "speedSource", fanSpeed, "easeIn.time", 1f, "easeOut.time", 1f, "loop.time", 0f);
            PieceLog(fanRotate.easeIn, "enterEvents", "Fan: easing in");
            PieceLog(fanRotate.easeOut, "exitEvents", "Fan: stopped");

            // Help: interact at the first item on the character's way (the barrel), jump once an item lies on the oven's lift
            // under its cord
            PieceArea("InteractHelp", back, 2f, 1f, () => help.ShowHelpInteract(true), () => help.ShowHelpInteract(false));
            GameObject cordHelp = Box("CordHelp", front.Find("OvenLift"), 0f, 0.3f, 0.6f, 0.5f, FloorLayer, true);
            Add<TriggerProxy>(cordHelp, "layers", 1 << ItemLayer);
            OnVehicle(cordHelp, () => help.ShowHelpJump(true), () => help.ShowHelpJump(false));

            // An explosive barrel on the back floor (x -1, taken from past the hose looking back): burnt in the oven it explodes
            // and sets its "Fire in the hole" stat
            Item barrel = FuelItem(back, "ExplosiveBarrel", 2f, 0.45f);
            // Nested field path, set on the barrel's fire settings.
            Set(barrel, "fire.explosion.enabled", true);
            PieceLog(Add<ItemExplosiveBarrel>(barrel.gameObject, "achievementProgress.attributeIdentifier", "BARREL_1"), "onBlowUp", "ExplosiveBarrel: blown up");

            // The ground behind the vehicle, where the pieces lie: walking on it sounds as its surface
            Add<CharacterGroundSurface>(Box("GroundWalkSurface", p, -35.5f, 1f, 57f, 2f, LeverLayer, true), "walkSoundSetting", new CharacterSound.WalkSoundSetting { surface = 1f });

            // The track's end (x 175, past the sand): the vehicle's arrival starts the credits, after them the end screen (host/Menus.cs)
            GameObject end = Box("TriggerVehicleEnd", p, 175f, 1f, 2f, 2f, GroundLayer, true);
            Add<TriggerProxy>(end, "layers", 1 << FloorLayer);
            // Searches active objects only, unlike the other lookups here, which include inactive
            // ones.
            On(Add<TriggerVehicle>(end, "triggerOnce", true), "onEnterVehicle", world.GetComponentInChildren<LogicControl>().StartCredits);

            // Quality: the listener's events switch the post-processing antialiasing (low: none, medium: SMAA, high: TAA)
            GameObject quality = Obj("Quality", p);
            var wrapper = Add<PostProcessWrapper>(quality, "postProcessLayer", Add<PostProcessLayer>(quality));
            var listener = Add<LogicQualityListener>(quality);
            // Mode 1 is never sent by the listener's events.
            foreach (var (field, mode) in new[] { ("onQualityLow", 0), ("onQualityMedium", 2), ("onQualityHigh", 3) })
            {
                // The deconstructed foreach variables are new on each pass, so each listener keeps
                // its own field and mode.
                On(listener, field, () =>
                {
                    wrapper.SetAntiAliasingMode(mode);
                    // Substring(9) drops "onQuality", leaving "Low", "Medium" or "High".
                    Debug.Log("Quality: " + field.Substring(9) + ", antialiasing " + quality.GetComponent<PostProcessLayer>().antialiasingMode);
                });
            }
        }
    }
}
