// The game scene's ground, the vehicle with its 13 modules, the character and the fuel items.
using Alvitec;
using Alvitec.AnimationSystem;
using Alvitec.FarLoneSails;
using Alvitec.FarLoneSails.SaveGame;
using Alvitec.RopeSystem;
using Alvitec.SideScrollerCharacterController;
using Alvitec.Toolset;
using UnityEngine;
using UnityEngine.Events;
using static FarLoneSails.Host.SceneKit;

namespace FarLoneSails.Host
{
    public static partial class Scenes
    {
        /// <summary>Layers of the world (Settings' layer config holds 8..13).</summary>
        public const int GroundLayer = 0, CharacterLayer = 8, GhostLayer = 9, FakeVehicleLayer = 10, FloorLayer = 14, ItemLayer = 15, LeverLayer = 16, ReachLayer = 18;

        /// <summary>
        /// Colliders are 2 deep on z, so objects laid out in the x-y plane still overlap in depth.
        /// </summary>
        static GameObject Box(string name, Transform parent, float x, float y, float w, float h, int layer, bool trigger = false)
        {
            GameObject go = Obj(name, parent, x, y, layer);
            var box = go.AddComponent<BoxCollider>();
            box.size = new Vector3(w, h, 2f);
            box.isTrigger = trigger;
            return go;
        }

        /// <summary>
        /// By default rotation and z movement are frozen, keeping each body moving in the x-y
        /// plane.
        /// </summary>
        static Rigidbody Body(GameObject go, float mass, bool kinematic = false, RigidbodyConstraints c = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ)
        {
            var rb = go.AddComponent<Rigidbody>();
            rb.mass = mass;
            rb.isKinematic = kinematic;
            rb.constraints = c;
            return rb;
        }

        static T Module<T>(Transform modules, string name, params object[] fields) where T : VehicleModule => Add<T>(Obj(name, modules), fields);

        /// <summary>
        /// The field must hold a plain UnityEvent; a typed event such as UnityEventFloat fails this
        /// cast, so that kind is cast and wired directly.
        /// </summary>
        static void On(object owner, string field, UnityAction call) => ((UnityEvent)Get(owner, field)).AddListener(call);

        /// <summary>A TriggerVehicle on the trigger: a rigidbody entering calls enter, leaving calls exit.</summary>
        static void OnVehicle(GameObject trigger, UnityAction enter, UnityAction exit = null)
        {
            TriggerVehicle t = Add<TriggerVehicle>(trigger);
            On(t, "onEnterVehicle", enter);
            if (exit != null) On(t, "onExitVehicle", exit);
        }

        static partial void VehicleAndCharacter(GameObject world)
        {
            // These calls change the physics layer matrix for every scene: the fake vehicle copy
            // passes through floors, items and levers; the character through items; ghosts through
            // items, floors and levers; items through levers.
            Physics.IgnoreLayerCollision(FakeVehicleLayer, FloorLayer);
            Physics.IgnoreLayerCollision(FakeVehicleLayer, ItemLayer);
            Physics.IgnoreLayerCollision(FakeVehicleLayer, LeverLayer);
            Physics.IgnoreLayerCollision(CharacterLayer, ItemLayer);
            Physics.IgnoreLayerCollision(GhostLayer, ItemLayer);
            Physics.IgnoreLayerCollision(GhostLayer, FloorLayer);
            Physics.IgnoreLayerCollision(GhostLayer, LeverLayer);
            Physics.IgnoreLayerCollision(ItemLayer, LeverLayer);
            Transform w = world.transform;

            // Ground: one long box (top at y 0) and its surface trigger; a sand stretch further on
            GameObject ground = Box("Ground", w, 950f, -0.5f, 2100f, 1f, GroundLayer);
            // The main ground keeps its default surface setting.
            Add<VehicleGroundSurface>(ground);
            // Its centre is 1 above the box centre at -0.5, so the trigger spans y 0 to 1 just
            // above the ground's top.
            Box("SurfaceTrigger", ground.transform, 0f, 1f, 2100f, 1f, GroundLayer, true);
            GameObject sand = Obj("Sand", w, 150f, 0f);
            // Pairs apply in order: the new setting is placed first, then its groundType is set
            // inside it.
            Add<VehicleGroundSurface>(sand, "setting", new GroundSurfaceSettings(0.5f, 2f, false), "setting.groundType", GroundTypeVehicle.Sand);
            // Centred at the sand object, it covers x 130 to 170 and y 0 to 1.
            Box("SurfaceTrigger", sand.transform, 0f, 0.5f, 40f, 1f, GroundLayer, true);


            // The vehicle: back part (x -5.9..-0.1) and front part (0.1..5.9), floors on top at y 0.45
            GameObject vehicle = Obj("Vehicle", w);
            Transform modules = Obj("Modules", vehicle.transform).transform;
            // Each part is 5.8 wide, so x -3 and 3 give the two ranges the comment above names.
            VehiclePartBack back = Part<VehiclePartBack>(vehicle.transform, "Back", -3f);
            VehiclePartFront front = Part<VehiclePartFront>(vehicle.transform, "Front", 3f);
            Transform bt = back.gameObject.transform, ft = front.gameObject.transform;
            Set(front, "backPart", back.GetComponent<Rigidbody>());
            SpringJoint Spring(float y)
            {
                var s = back.gameObject.AddComponent<SpringJoint>();
                // Local x 2.9 on the back part is its right end, world x -0.1; springs at y 1 and
                // y 0 tie it to the front part's body.
                s.anchor = new Vector3(2.9f, y, 0f);
                s.connectedBody = front.GetComponent<Rigidbody>();
                s.spring = 200000f; s.damper = 20000f; s.maxDistance = 0.02f;
                return s;
            }
            Set(back, "upperSpring", Spring(1f), "lowerSpring", Spring(0f), "relaxedMaxDistance", 0.5f);

            // Wheels
            VehicleWheel Wheel(Component part, string name, float x)
            {
                // Wheel x is local to its part: front wheels at ±1.5 sit at world x 4.5 and 1.5,
                // the back wheel at world -3.
                GameObject go = Box(name, part.transform, x, 0f, 0.6f, 0.6f, FloorLayer, true);
                go.AddComponent<WheelCollider>().radius = 0.3f;
                var wheel = Add<VehicleWheel>(go, "wheelCollider", go.GetComponent<WheelCollider>(),
                    "particles", Add<VehicleMotorWheelParticles>(Obj("Particles", go.transform)));
                Add<TriggerProxy>(go, "target", wheel);
                return wheel;
            }
            WheelCollider Helper(Component part, string name)
            {
                var wc = Obj(name, part.transform).AddComponent<WheelCollider>();
                // The brake helper wheels start disabled.
                wc.enabled = false;
                return wc;
            }
            var wheels = Add<VehicleMotorWheels>(Obj("Wheels", modules), "frontLeft", Wheel(front, "WheelFrontLeft", 1.5f),
                "frontRight", Wheel(front, "WheelFrontRight", -1.5f), "back", Wheel(back, "WheelBack", 0f),
                "breakHelperWheelFront", Helper(front, "BreakHelperFront"), "breakHelperWheelBack", Helper(back, "BreakHelperBack"));

            // Levers (solid: walk and hold against them) and buttons (high triggers: jump under them)
            GameObject engine = Box("EngineLever", ft, 3.6f - 3f, 0.325f, 0.3f, 0.35f, LeverLayer);     // low: the character can jump over it
            // The mask 1 << 8 is 256, turned into a LayerMask by SceneKit's conversion.
            var buttonEngine = Add<ButtonForce>(engine, "actors", 1 << CharacterLayer, "direction", TriggerPosition.Left,
                "trigger", Obj("Handle", engine.transform), "triggerEndPos", new Vector3(1f, 0f, 0f), "inTime", 0.5f, "outTime", 0.5f);
            // A trigger from local y 0.4 to 2.0 at world x 2.4, reacting to triggers only, since
            // checkColliders is off.
            GameObject brake = Box("BrakeLever", ft, 2.4f - 3f, 1.2f, 0.6f, 1.6f, LeverLayer, true);
            var buttonBreak = Add<ButtonBreak>(brake, "actors", 1 << CharacterLayer, "direction", TriggerPosition.Right, "checkColliders", false, "checkTriggers", true,
                "trigger", Obj("Handle", brake.transform), "triggerEndPos", new Vector3(-0.5f, 0f, 0f), "inTime", 0.3f, "outTime", 0.3f);
            GameObject steamButton = Box("SteamButton", ft, 3.1f - 3f, 2.6f, 0.6f, 0.4f, LeverLayer, true);
            Add<VehicleMotorSteamButton>(steamButton, "actors", 1 << CharacterLayer, "checkColliders", false, "checkTriggers", true,
                "trigger", Obj("Handle", steamButton.transform), "triggerEndPos", new Vector3(0f, 0.2f, 0f), "inTime", 0.3f, "outTime", 0.3f);
            var tacho = Add<VehicleTacho>(Obj("Tacho", ft, 0.5f, 1.5f));

            // The 13 modules (under Vehicle/Modules, their physical parts on the vehicle parts)
            var motor = Module<VehicleMotor>(modules, "Motor", "wheels", wheels, "buttonEngine", buttonEngine, "buttonBreak", buttonBreak, "tacho", tacho,
                "setting.moveForce", 600f, "setting.maxSpeed", 40f, "setting.accelerationTime", 1f, "setting.energyConsumption", 2f,
                "setting.consumptionCurve", Curve(), "setting.accelerationCurves", new[] { Curve(1, 1) },
                "energy.value", 30f, "steam.setting.accelerationCurve", Curve(1, 0), "steam.setting.pushCurve", Curve(0, 1),
                "steam.indicator.transform", Obj("SteamIndicator", ft, 0.8f, 1.5f), "steam.indicator.maxAngle", -270f);
            var sail = Module<VehicleSail>(modules, "Sail", "repairHitbox", Box("SailRepairHitbox", ft, 0f, 1.2f, 1f, 2.4f, LeverLayer, true).GetComponent<Collider>());
            var lift = Module<VehicleLift>(modules, "Lift");
            var oven = Oven(modules, front);
            // The hydrant rope sits on the back part.
            var hydrant = Module<VehicleHydrant>(modules, "Hydrant", "rope", Add<Rope>(Obj("HydrantRope", bt, 1f, 1.5f)), "actors", 1 << CharacterLayer);
            var leashBack = Module<VehicleLeash>(modules, "LeashBack", "rope", Add<Rope>(Obj("LeashBackRope", bt, -2.5f, 1.5f)));
            var leashFront = Module<VehicleLeash>(modules, "LeashFront", "rope", Add<Rope>(Obj("LeashFrontRope", ft, 2.5f, 1.5f)));
            // Placed at local -2.9 on the back part, its left end at world -5.9; groundLayers 1 <<
            // 0 is 1.
            var ramp = Module<VehicleRamp>(modules, "Ramp", "rampCase", Body(Obj("RampCase", bt, -2.9f, 0.45f), 20f, true), "groundLayers", 1 << GroundLayer, "characterLayer", 1 << CharacterLayer);
            var frontLight = Module<VehicleLight>(modules, "FrontLight", "flickering", Add<AnimationLightFlicker>(Obj("Flicker", ft, 2.9f, 1f)));
            var cabin = Module<VehicleCabin>(modules, "Cabin", "respawnPoint", Obj("RespawnPoint", bt, 0f, 0.5f));
            var collector = Module<VehicleItemCollector>(modules, "ItemCollector", "repairHitbox", Box("CollectorRepairHitbox", bt, -2f, 2.5f, 1f, 1f, LeverLayer, true).GetComponent<Collider>(),
                "triggerCollider", Box("CollectorTrigger", bt, -3f, -0.2f, 1f, 0.4f, ItemLayer, true).GetComponent<Collider>());
            // wheels.GetFrontLeft and GetFrontRight are only read after the wheels are built; Set
            // fills plain setting objects the same way it fills components.
            var upgrade = Module<VehicleMotorUpgrade>(modules, "MotorUpgrade", "deactivateOnStart", true, "motor", motor, "leftWheel", wheels.GetFrontLeft(), "rightWheel", wheels.GetFrontRight(),
                "motorSetting", Set(new VehicleMotorSetting(), "moveForce", 800f, "maxSpeed", 50f, "accelerationTime", 1f, "energyConsumption", 2f,
                    "consumptionCurve", Curve(), "accelerationCurves", new[] { Curve(1, 1) }),
                "motorSteamSetting", Set(new VehicleMotorSteamSetting(), "accelerationCurve", Curve(1, 0), "pushCurve", Curve(0, 1), "accelerationForce", 60f));
            // The repair station uses the hydrant built before it, so the hydrant line must come
            // first.
            var repair = Module<VehicleRepairStation>(modules, "RepairStation", "rope", Add<Rope>(Obj("RepairRope", ft, -1f, 1.5f)), "hydrant", hydrant,
                "repairCollider", Box("RepairArea", ft, -1f, 1f, 1f, 1f, RepairLayer, true).GetComponent<Collider>(), "actors", 1 << CharacterLayer);
            // The Vehicle is added with AddComponent rather than Add, so no existing component is
            // reused; the pivot at local -3 on the front part sits at world x 0, where the two
            // parts meet.
            Vehicle v = Set(vehicle.AddComponent<Vehicle>(), "front", front, "back", back, "pivot", Obj("Pivot", ft, -3f, 1f),
                "modules.motor", motor, "modules.sail", sail, "modules.lift", lift, "modules.oven", oven, "modules.hydrant", hydrant,
                "modules.leashBack", leashBack, "modules.leashFront", leashFront, "modules.ramp", ramp, "modules.frontLight", frontLight,
                "modules.cabin", cabin, "modules.itemCollector", collector, "modules.motorUpgrade", upgrade, "modules.repairStation", repair,
                "health", Add<VehicleHealth>(Obj("Health", vehicle.transform)));
            // hit reactions: a slow bump brakes a moment; a fast hit brakes hard, rumbles and damages the motor
            Set(v, "hitStates", new[] { HitState(0f, 10f, 3000f, 0.5f, 0f, 0f), HitState(10f, 500f, 30000f, 1f, 20f, 25f) });
            // Added disabled.
            Add<TestUnitVehicleMove>(front.gameObject).enabled = false;
            GameObject display = Obj("EnergyDisplay", ft, -2.5f, 1.8f);
            GameObject light = Obj("NoEnergyLight", display.transform);
            light.AddComponent<Light>();
            Add<VehicleEnergyDisplay>(display, "noEnergyLight", Add<AnimationLight>(light));
            // AutoFill here touches only the stats object and its children.
            AutoFill(Add<UIVehicleStats>(Obj("VehicleStats", w)).gameObject);
            var slots = new VehicleHealth.Slot[13];
            VehicleModule[] all = { motor, sail, lift, oven, hydrant, leashBack, leashFront, ramp, frontLight, cabin, collector, upgrade, repair };
            // Each of the 13 modules gets 100/13 ≈ 7.69 percent, so the shares add up to 100; all
            // must list exactly as many modules as slots.
            for (int i = 0; i < slots.Length; i++) slots[i] = new VehicleHealth.Slot { module = all[i], percentage = 100f / 13f };
            // GetHealth returns the VehicleHealth set as health above.
            Set(v.GetHealth(), "slots", slots);

            // The intro starts when the vehicle is found at the start (after loading)
            var logic = Add<LogicControl>(Obj("LogicControl", w));
            // 14 wide around x 0 it spans -7 to 7, covering the vehicle's -5.9 to 5.9 but not the
            // outside item at -11.
            GameObject start = Box("TriggerVehicleStart", w, 0f, 1f, 14f, 2f, GroundLayer, true);
            // The vehicle parts and their floors are on FloorLayer, so only they are passed on to
            // the trigger.
            Add<TriggerProxy>(start, "layers", 1 << FloorLayer);
            // triggerOnce limits the intro check to the first entry.
            On(Add<TriggerVehicle>(start, "triggerOnce", true), "onEnterVehicle", () =>
            {
                if (API.SaveManager.GetState() != SaveManager.State.Loading) logic.StartIntro();   // not when a save point is loaded into the world
            });

            Character(w, back);
            // x is local to the front part: 0.35 - 3 puts the item at world x 0.35.
            FuelItem(ft, "ItemInside", 0.35f - 3f, 0.45f);
            FuelItem(w, "ItemOutside", -11f, 0.3f);
            // The motor sound sits on the motor's object, and its events are built under the
            // Vehicle folder.
            var sound = Add<VehicleMotorSound>(motor.gameObject);
            FmodParts(sound, "Vehicle");
            ((UnityEventFloat)Get(motor.GetSteam(), "onSteamBig")).AddListener(sound.OnSteamBoost);
            // Runs after all explicit wiring, so only references still empty get child objects.
            AutoFill(vehicle);
            // Every rope's line is set to null after AutoFill, so whatever AutoFill put there does
            // not stay.
            foreach (Rope r in vehicle.GetComponentsInChildren<Rope>(true)) Set(r, "line", null);
        }

        static VehicleHitState HitState(float min, float max, float brake, float time, float rumble, float motorDamage)
        {
            // Damage always targets the motor and reduces its health; DamgeMode is the enum's name
            // as declared.
            var damage = new VehicleModuleDamage { module = VehicleModuleReference.Motor, damageAmount = motorDamage,
                damageMode = VehicleModuleDamage.DamgeMode.ReduceHealth };
            // Events are given empty UnityEvents; damages is an empty array when motorDamage is 0.
            return Set(new VehicleHitState(), "setting", Set(new VehicleHitState.Setting(), "speedRange", new Vector2(min, max),
                "brakeForce", brake, "brakeTime", time, "rumpleForce", rumble, "cameraShake", new CameraShakeSettings(),
                "damages", motorDamage > 0f ? new[] { damage } : new VehicleModuleDamage[0]), "events", new UnityEvent(), "afterHitEvent", new UnityEvent());
        }

        static T Part<T>(Transform vehicle, string name, float x) where T : VehiclePart
        {
            // A part's origin sits at y 0.3, on FloorLayer like its floor.
            GameObject go = Obj(name, vehicle, x, 0.3f, FloorLayer);
            Rigidbody rb = Body(go, 1000f);
            rb.drag = 0.25f;
            // The floor's centre is at local 0.1 and it is 0.1 thick, so its top is local 0.15,
            // world 0.45.
            GameObject floor = Box("Floor", go.transform, 0f, 0.1f, 5.8f, 0.1f, FloorLayer);
            var cover = Add<MeshFader>(Obj("FrontCover", go.transform), "fadeTime", 0.3f);
            // The renderer is added after the fader.
            cover.gameObject.AddComponent<MeshRenderer>();
            // The fake copy root is a sibling under Vehicle at the part's position on
            // FakeVehicleLayer, not a child of the part.
            return Add<T>(go, "frontCoverFader", cover, "fakeCopy.copyRoot", Obj("Fake" + name, vehicle, x, 0.3f, FakeVehicleLayer),
                "fakeCopy.originalCase", floor, "fakeCopy.copyLayer.layerIndex", FakeVehicleLayer, "animationSpeedMapper", new Vector4(0f, 40f, 0f, 1f));
        }

        static VehicleOven Oven(Transform modules, Component front)
        {
            // Local x 1 - 3 on the front part puts the lift at world x 1.
            GameObject lift = Obj("OvenLift", front.transform, 1f - 3f, 0.15f, FloorLayer);
            // Kinematic, so physics does not move it.
            Body(lift, 50f, true);
            Box("OvenTrigger", lift.transform, 0f, 0.3f, 0.6f, 0.5f, FloorLayer, true);     // below carried items
            // The sensor reaches 2 high above the lift and reports the character layer only.
            GameObject sensor = Box("OvenSensor", lift.transform, 0f, 1f, 0.8f, 2f, FloorLayer, true);
            var oven = Module<VehicleOven>(modules, "Oven", "lift", lift.GetComponent<Rigidbody>(),
                "collisionCheck", Add<SensorCollision>(sensor, "layers", 1 << CharacterLayer),
                "topBlockCollider", Box("OvenTopBlock", front.transform, 1f - 3f, 3.2f, 0.8f, 0.1f, FloorLayer, true).GetComponent<Collider>(),
                "liftHydra", Obj("LiftHydra", lift.transform));
            // Finds the trigger by the name given a few lines above; only items, layer 15, are
            // passed on to the oven.
            Add<TriggerProxy>(lift.transform.Find("OvenTrigger").gameObject, "target", oven, "layers", 1 << ItemLayer);
            GameObject button = Box("OvenButton", front.transform, 0.6f - 3f, 2.6f, 0.6f, 0.4f, LeverLayer, true);
            // On requires onPushEvent to be a plain UnityEvent; a push starts the oven process.
            On(Add<ButtonPushGeneric>(button, "actors", 1 << CharacterLayer, "checkColliders", false, "checkTriggers", true,
                "trigger", Obj("Handle", button.transform), "triggerEndPos", new Vector3(0f, 0.2f, 0f), "inTime", 0.3f, "outTime", 0.3f), "onPushEvent", oven.StartOvenProcess);
            foreach (string a in new[] { "animationIn", "animationOut", "animationInSecond", "animationOutSecond" })
            {
                // Each string is both the child's name and the oven field it is set into; every
                // animation has one 0.2 s state.
                var anim = Add<AnimationFixedScaling>(Obj(a, lift.transform), "states", new[] { new AnimationFixedScaling.ScaleState { duration = 0.2f } });
                Set(oven, a, anim);
            }
            foreach (string s in new[] { "settingWorking", "settingDamaged", "settingDefect" })
            {
                // All three oven settings get the same positions and times.
                Set(Get(oven, s), "endPos", new Vector3(-2f, 2.5f, 0f), "liftUpTime", 0.5f, "liftDownTime", 0.5f, "burnTime", 1f);
            }
            return oven;
        }

        static void Character(Transform w, Component back)
        {
            // World x -2.5 lies inside the back part's -5.9 to -0.1, and y 0.5 just above the
            // floor top at 0.45.
            GameObject go = Obj("Character", w, -2.5f, 0.5f, CharacterLayer);
            Body(go, 0.05f);        // light: walking against a lever hardly pushes the vehicle it stands in
            GameObject body = Obj("Body", go.transform, 0f, 0f, CharacterLayer);     // ghost mode turns its layer (and collider) ghost
            var capsule = body.AddComponent<CapsuleCollider>();
            // Centred at y 1 with height 2, the capsule spans y 0 to 2 from the character's
            // origin.
            capsule.radius = 0.3f; capsule.height = 2f; capsule.center = new Vector3(0f, 1f, 0f);
            // (1 << 0) | (1 << 14) | (1 << 10) is 1 + 16384 + 1024 = 17409, so the character
            // stands on the ground, on the vehicle floors and on the fake copies.
            int groundMask = (1 << GroundLayer) | (1 << FloorLayer) | (1 << FakeVehicleLayer);
            Add<CharacterMotor>(go, "body", body,
                "raycaster.groundCheckMask", groundMask, "raycaster.wallCheckMask", groundMask);
            Box("Reach", go.transform, 0f, 1f, 1.6f, 2f, ReachLayer, true);
            GameObject mesh = Obj("Mesh", go.transform, 0f, 1f);
            // vehicleLayer is 16384 + 1024 = 17408; ignoreLayer is 32768 + 65536 = 98304, the item
            // and lever layers.
            Add<Character>(go, "meshCharacter", mesh.AddComponent<MeshRenderer>(), "animator", Add<Animator>(mesh),
                "itemPosTransform", ItemPosition(go.transform), "characterSound", Add<CharacterSound>(go),
                "itemLayer.layerIndex", ItemLayer, "vehicleLayer", (1 << FloorLayer) | (1 << FakeVehicleLayer),
                "ignoreLayer", (1 << ItemLayer) | (1 << LeverLayer));
            FmodParts(go.GetComponent<CharacterSound>(), "Character");    // event:/Character with its walk surface and dying speed parameters
            Add<CharacterControl>(go);
        }

        // held items sit at the body's local position: z 0.5 is 0.5 ahead in the look direction (the body turns +-90 degrees)
        static Transform ItemPosition(Transform character)
        {
            Transform t = Obj("ItemPosition", character, 0f, 1f).transform;
            // Obj always places objects at z 0, so the forward offset is set here after it.
            t.localPosition = new Vector3(0f, 1f, 0.5f);
            return t;
        }

        static Item FuelItem(Transform parent, string name, float x, float y)
        {
            GameObject go = Box(name, parent, x, y, 0.5f, 0.5f, ItemLayer);
            // Items get a free 5 kg body; CharacterLayer ignores ItemLayer, so the character walks
            // through them.
            Body(go, 5f);
            go.AddComponent<MeshRenderer>();
            var item = Add<Item>(go);
            // AutoFill runs on the item's own object only.
            AutoFill(go);
            return item;
        }
    }
}
