// The constructions: the leashes' reach triggers, the item collector's pipe and slots, the lift, the ramp,
// and a winch on a raft a short drive ahead (overhead cords are pressed by jumping under them).
using System.Linq;
using Alvitec.FarLoneSails;
using Alvitec.Toolset;
using UnityEngine;
using UnityEngine.Events;
using static FarLoneSails.Host.SceneKit;

namespace FarLoneSails.Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// A trigger box on the lever layer whose TriggerProxy gets target and a layer mask;
        /// callers pass masks such as 1 &lt;&lt; CharacterLayer, not layer indices.
        /// </summary>
        static GameObject ProxyBox(string name, Transform parent, float x, float y, float w, float h, MonoBehaviour target, int layers)
        {
            GameObject go = Box(name, parent, x, y, w, h, LeverLayer, true);
            Add<TriggerProxy>(go, "target", target, "layers", layers);
            return go;
        }

        /// <summary>An overhead cord (a ButtonPushGeneric trigger above head height): jump under it to pull it.</summary>
        static ButtonPushGeneric PullCord(string name, Transform parent, float x, float y, UnityAction onPush)
        {
            GameObject go = Box(name, parent, x, y, 0.6f, 0.3f, LeverLayer, true);
            // Only the character layer counts, and only its trigger colliders are checked. The
            // Handle child is what moves 0.2 m down when pushed.
            var cord = Add<ButtonPushGeneric>(go, "actors", 1 << CharacterLayer, "checkColliders", false, "checkTriggers", true,
                "trigger", Obj("Handle", go.transform), "triggerEndPos", new Vector3(0f, -0.2f, 0f), "inTime", 0.2f, "outTime", 0.2f);
            cord.onPushEvent.AddListener(onPush);
            return cord;
        }

        static partial void Constructions(GameObject world)
        {
            Transform w = world.transform, vehicle = w.Find("Vehicle"), modules = vehicle.Find("Modules");
            Transform bt = vehicle.Find("Back"), ft = vehicle.Find("Front");
            // This is a layer mask, and every actors and layers field below takes masks; it is
            // combined with other layers by OR.
            int character = 1 << CharacterLayer;

            // Leashes: a reach trigger at each rope's start; the front one pulls to the right, the back one to the left.
            // (No wall check: its coroutine logs "DoingWallDistanceCheck" every fixed step.)
            foreach (var (name, part, x, dir) in new[] { ("LeashFront", ft, 2.5f, VehicleLeashDirection.Right), ("LeashBack", bt, -2.5f, VehicleLeashDirection.Left) })
            {
                var leash = Set(modules.Find(name).GetComponent<VehicleLeash>(), "forceDirection", dir, "enableWallCheck", false);
                ProxyBox(name + "Reach", part, x, 1.2f, 1.6f, 2f, leash, character);
            }
            // The winch cord over the front end: held down (2 s a pull) it winds the front rope in on the winch it is on
            var front = modules.Find("LeashFront").GetComponent<VehicleLeash>();
            // Raises PullCord's 0.2 s timings to 1 s in and 1 s out. PullRope is already attached
            // as the push listener inside PullCord before this Set runs.
            var winchCord = Set(PullCord("WinchCord", ft, 2.6f, 2.7f, front.PullRope), "inTime", 1f, "outTime", 1f);
            // Releasing the cord stops the winding, so the rope winds in only while the cord is
            // held down.
            winchCord.onReleasedEvent.AddListener(front.StopPullRope);
            On(front, "onWinchPullNotAttached", FmodEventAt(winchCord.transform, "NotAttached", "event:/Vehicle/WinchNotAttached").Play);

            // Item collector: the module rides on the back part; pipe trigger behind it, three slots going up into the vehicle,
            // the first (where items are taken out) over the sail lever, beside the lift's way up
            Transform c = modules.Find("ItemCollector");
            // worldPositionStays is false, so the localPosition below is measured from the back
            // part.
            c.SetParent(bt, false);
            c.localPosition = new Vector3(-3f, 0f, 0f);
            // Slot i is at (x, y) in the collector's own space and is named Slot0 to Slot2. Index
            // 0 is the first slot, where items are taken out.
            var slots = new[] { (1.7f, 1f), (0.95f, 1.6f), (0.25f, 1f) }
                .Select((p, i) => Set(new CollectorSlot(), "slot", Obj("Slot" + i, c, p.Item1, p.Item2).transform)).ToArray();
            var collector = Add<VehicleItemCollector>(c.gameObject, "slots", slots, "pipeMovementTime", 0.5f);
            var pipe = bt.Find("CollectorTrigger").GetComponent<BoxCollider>();   // wide enough to drop items in from beside the vehicle
            // Along x the box spans -0.4 ± 0.9, which is -1.3 to 0.5 around the trigger's object.
            pipe.center = new Vector3(-0.4f, 0.1f, 0f);
            pipe.size = new Vector3(1.8f, 0.6f, 2f);
            // Only objects on the item layer reach the collector through the pipe.
            Add<TriggerProxy>(pipe.gameObject, "target", collector, "layers", 1 << ItemLayer);
            // its cord at x -1, away from the back end, where falls from the lift and jumps up from the ground pass under a cord
            PullCord("CollectorCord", bt, 2f, 2.7f, collector.ToogleCollector);
            FuelItem(w, "ItemByPipe", -8f, 0.3f);                    // a fourth item, for when the three slots are full
            // Only the false case, where the motor has energy, reaches the collector. An
            // energy-empty call does nothing here.
            modules.Find("Motor").GetComponent<VehicleMotor>().GetEnergy().AddOnNoEnergyListener(none => { if (!none) collector.OnEnergyFull(); });

            // Lift (x -3.5): the module's object is the platform (it moves itself), on the back part's floor, 2.5 m up over the sail lever
            Transform l = modules.Find("Lift");
            l.SetParent(bt, false);
            // The floor layer and a 1 x 0.1 x 2 collider let the character stand on the platform.
            l.gameObject.layer = FloorLayer;
            l.gameObject.AddComponent<BoxCollider>().size = new Vector3(1f, 0.1f, 2f);
            // The platform travels 2.6 - 0.1 = 2.5 m in 2 s each way, which is 1.25 m/s.
            var lift = Add<VehicleLift>(l.gameObject, "downPos", new Vector3(-0.5f, 0.1f, 0f), "upPos", new Vector3(-0.5f, 2.6f, 0f),
                "upTime", 2f, "downTime", 2f, "allowedPassengers", character,
                "checkCollision", Add<SensorCollision>(Box("LiftBelow", l, 0f, -0.3f, 0.9f, 0.4f, LeverLayer, true), "layers", character | (1 << ItemLayer)));
            // The platform starts at downPos, the lower end of its travel.
            l.localPosition = lift.downPos;
            // As a child of the platform, this trigger moves with it. It spans 0.1 to 2.5 m above
            // the platform's origin.
            ProxyBox("LiftPassenger", l, 0f, 1.3f, 1f, 2.4f, lift, character);
            PullCord("LiftCord", l, 0f, 2.6f, lift.Toggle);

            // Ramp: a spring holds its case to the back part when anchored (physics on); it reacts to the character at the back end
            var ramp = modules.Find("Ramp").GetComponent<VehicleRamp>();
            Set(ramp, "openAngle", 110f, "time", 1f);
            var hinge = bt.Find("RampCase").gameObject.AddComponent<SpringJoint>();
            hinge.connectedBody = bt.GetComponent<Rigidbody>();
            // With maxDistance 0.05 the case can move up to 5 cm from the back before the spring
            // pulls it.
            hinge.spring = 20000f; hinge.damper = 2000f; hinge.maxDistance = 0.05f;
            // the case sags on the spring while anchored; as on a hinge it is back at its pivot when it moves (kinematic, carried by the back)
            Vector3 pivot = hinge.transform.localPosition;
            On(ramp, "onRampOpen", () => hinge.transform.localPosition = pivot);
            On(ramp, "onRampClose", () => hinge.transform.localPosition = pivot);
            // its actors take in the ghost body too, so the character turning ghost inside is let go (the ghost body never enters it)
            GameObject near = Box("RampNear", bt, -2.7f, 1.2f, 1.4f, 2f, LeverLayer, true);
            var sw = Add<ButtonSwitch>(near, "actors", character | (1 << GhostLayer), "checkColliders", false, "checkTriggers", true);
            On(sw, "enterEvents", ramp.PlayerEnter);
            On(sw, "exitEvents", ramp.PlayerExit);
            // its stuck trigger is the 2 m ramp itself (up when closed, at 110 degrees down to the ground when open), on the ground layer the
            // ghost body still meets; while the character is in it the ramp looks for him under it (a line at the ground behind the back)
            ramp.transform.SetParent(bt, false);
            ramp.transform.localPosition = new Vector3(-2.9f, 0.45f, 0f);
            // The four offsets are 0.5 m apart and end at 2 m, the ramp's length. Each ray is 1.2
            // m long.
            Set(ramp, "offSetPos2", 0.5f, "offSetPos3", 1f, "offSetPos4", 1.5f, "offSetPos5", 2f, "rayLenght", 1.2f, "checkFrequency", 0.25f);
            // As a child of RampCase, the stuck box follows the case. Its 0.2 x 2 shape stands
            // along the ramp.
            Add<TriggerProxy>(Box("RampStuck", bt.Find("RampCase"), 0.2f, 1f, 0.2f, 2f, GroundLayer, true), "target", ramp, "layers", character | (1 << GhostLayer));
            var characterControl = w.Find("Character").GetComponent<CharacterControl>();
            On(ramp, "onStuckTriggerEnter", () => ramp.EnableStuckCheck(true));
            // Leaving turns off the character's stuck check as well as the ramp's.
            On(ramp, "onStuckTriggerExit", () => { ramp.EnableStuckCheck(false); characterControl.EnableStuckCheck(false); });

            // The raft (deck x 15.5..38.5, track 15 m to the right) a short drive ahead with its winch at the far end; the cord past the winch starts it
            GameObject raftGo = Obj("Raft", w, 27f, 0f);
            // The raft is at x 27 and its deck is 23 m wide, so it spans 15.5 to 38.5. Its endPos
            // 42 lies 15 m to the right. The winch is at world x 37.
            GameObject winchGo = Obj("Winch", raftGo.transform, 10f, 1.5f);
            var winch = Add<ConstructionWinch>(winchGo, "holder", Obj("Holder", winchGo.transform), "minDistance", 2f, "speed", 3f,
                "force", 1f, "forceMultiplier", 10f);
            ProxyBox("WinchReach", winchGo.transform, 0f, 0f, 2f, 3f, winch, character);
            var raft = Add<ConstructionRaft>(raftGo, "moveSpeed", 2f, "endPos", new Vector3(42f, 0f, 0f), "winch", winch);
            // The mask takes the floor layer as well as the character, so the vehicle's floor
            // colliders count on the deck.
            ProxyBox("Deck", raftGo.transform, 0f, 1.5f, 23f, 3f, raft, character | (1 << FloorLayer));
            // At local 11.5 the cord hangs at world x 38.5, the deck's far end, past the winch at
            // 37.
            PullCord("RaftCord", raftGo.transform, 11.5f, 2.9f, raft.StartRaft);
            var control = Add<VehicleControl>(raftGo);                     // brakes hold the vehicle on the raft during the crossing
            On(raft, "onVehicleIn", control.Break);
            On(raft, "onReachedEnd", control.ReleaseBreak);
        }

        /// <summary>The constructions' part of the status line (collector, ropes, winch, raft, lift, ramp).</summary>
        public static string ConstructionStatus()
        {
            Vehicle v = API.Vehicle;
            // With no vehicle or no collector the constructions add nothing to the status line.
            if (v == null || v.modules.itemCollector == null) return "";
            var slots = (CollectorSlot[])Get(v.modules.itemCollector, "slots");
            // InvariantCulture keeps a dot as the decimal separator, for example 3.5 and never
            // 3,5. An unplanted rope shows "-".
            string Rope(VehicleLeash l) => l.GetRope().IsPlanted() ? string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F1}", l.GetRope().GetDistance()) : "-";
            // When more than one raft exists, only the first raft found is reported.
            var raft = Object.FindObjectOfType<ConstructionRaft>();
            var queue = (System.Collections.Generic.List<Item>)Get(v.modules.itemCollector, "itemQueue");
            return " | collector " + Get(v.modules.itemCollector, "state") + " " + slots.Count(s => s.IsUsed()) + "/" + slots.Length
                + (queue.Count > 0 ? " +" + queue.Count + " waiting" : "")
                + " | rope front " + Rope(v.modules.leashFront) + " back " + Rope(v.modules.leashBack)
                + (raft != null ? " | winch " + ((ConstructionWinch)Get(raft, "winch")).GetState() + " raft " + raft.transform.position.x.ToString("F1", System.Globalization.CultureInfo.InvariantCulture) + " " + Get(raft, "raftState") : "")
                + " | lift " + v.modules.lift.state + " ramp " + Get(v.modules.ramp, "state")
                + (API.Character != null && API.Character.GetCharacterBody().gameObject.layer == GhostLayer ? " (character ghost)" : "");
        }
    }
}
