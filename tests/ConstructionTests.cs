// Item collector, leash and winch, raft, lift and ramp: leash and raft through the host's scene, then the rules.
using Alvitec.FarLoneSails;
using Alvitec.RopeSystem;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static FarLoneSails.Host.SceneKit;

namespace FarLoneSails.Tests
{
    /// <summary>
    /// Each test starts the vehicle scene anew. Private state is read and written by name through
    /// Get and Set.
    /// </summary>
    public class ConstructionTests
    {
        static Vehicle V => API.Vehicle;

        /// <summary>
        /// Both the transform and the body are set so they agree before the next physics step.
        /// Without a Rigidbody on c, this throws.
        /// </summary>
        static void Place(Component c, float x, float y)
        {
            c.transform.position = new Vector3(x, y, 0f);
            c.GetComponent<Rigidbody>().position = c.transform.position;
        }

        [Fact]
        public void TheLeashRopeTakenOutOfTheVehiclePullsItAlong()
        {
            Game.StartInVehicle();
            Rope rope = V.modules.leashBack.GetRope();
            float X() => API.Character.transform.position.x;
            while (X() > -3.4f) Game.Input("left");                // onto the lift, pull its cord, ride up over the sail lever
            Game.Input("none 10", "jump 20");
            Assert.True(Game.RunUntil(() => V.modules.lift.state == VehicleLiftState.Up, 300));
            while (X() > -5.5f) Game.Input("left");                // down at the back end, at the leash
            Game.Input("none 20", "take");
            Assert.True(rope.IsPlanted());
            Assert.Same(rope, API.Character.GetRope());

            float back = V.GetBack().transform.position.x;
            // Walks left until the rope reaches its full length, for at most 1500 steps.
            for (int i = 0; i < 1500 && rope.GetDistance() < rope.GetMaxDistance(); i++) Game.Input("left");
            // The precision of 1 means equal after rounding to one decimal.
            Assert.Equal(back, V.GetBack().transform.position.x, 1); // within the rope's length the vehicle stays
            Game.Input("left 120");
            Assert.True(V.GetBack().transform.position.x < back - 2f);  // past it, the character drags it along
            Assert.True(rope.IsPlanted());
        }

        [Fact]
        public void TheWinchPullsTheVehicleOntoTheRaftWhichCarriesItToItsEnd()
        {
            Game.StartInVehicle();
            var raft = Object.FindObjectOfType<ConstructionRaft>();
            var winch = (ConstructionWinch)Get(raft, "winch");
            float wx = winch.transform.position.x;
            // This only walks right. If the character is already past x, it does nothing.
            void To(float x) { for (int i = 0; i < 3000 && API.Character.transform.position.x < x; i++) Game.Input("right"); }
            To(3.1f);
            Game.Input("left 8", "none 5", "jump 3", "right 40", "none 10", "take");   // over the engine lever to the front leash
            Assert.Same(V.modules.leashFront.GetRope(), API.Character.GetRope());
            To(wx - 0.5f);
            Game.Input("none 10", "take");
            Assert.Equal(WinchState.RopeAttached, winch.GetState());
            // Another rope is carried away and then removed, to show that the winch keeps the one
            // already attached.
            API.Character.SetRope(V.modules.leashBack.GetRope());  // carrying another rope out of the winch's reach
            Game.Input("left 40");
            API.Character.RemoveRope();
            Assert.Same(V.modules.leashFront.GetRope(), Get(winch, "rope"));   // the winch keeps its own
            To(wx + 1.4f);
            Game.Input("none 10", "jump 20");                      // the raft's cord
            Assert.True(Game.RunUntil(winch.IsPulling, 60));
            winch.enabled = false;                                 // switched off while pulling, on again: a pull pulls again
            Game.Input("none 5");
            winch.enabled = true;
            winch.PullWinch();
            Assert.True(winch.IsPulling());
            Assert.True(Game.RunUntil(() => Get(raft, "raftState").Equals(RaftState.OnEnd), 2000));
            Assert.Equal(WinchState.Idle, winch.GetState());
            Assert.False(V.modules.leashFront.GetRope().IsPlanted());
            // The lower bound comes from the winch's position before the ride and the upper bound
            // from where it is now, so the front has moved with the raft without passing the
            // winch.
            Assert.InRange(V.GetFront().transform.position.x, wx + 1f, winch.transform.position.x);  // carried along, still before the winch
        }

        [Fact]
        public void TheRopePushesBackPastItsLengthAndBreaksPastTheOffset()
        {
            Game.StartInVehicle();
            Rope rope = V.modules.leashFront.GetRope();
            // breakOffset is the extra distance past the rope's length at which it breaks.
            float max = rope.GetMaxDistance(), offset = (float)Get(rope, "breakOffset");
            var marker = new GameObject("Marker").transform;
            rope.PlantRope(marker);
            int pushes = 0;
            rope.onRopePushBack += f => pushes++;
            // The marker is placed again every frame because the rope's start moves with the
            // vehicle.
            void At(float d, int frames)
            {
                for (int i = 0; i < frames; i++)
                {
                    marker.position = rope.GetStart().position + Vector3.right * d;
                    UnityEngine.EngineLoop.RunFrame();
                }
            }

            // Within the rope's length there is no push back, and the front stays at rest to two
            // decimals.
            At(max - 1f, 20);
            Assert.Equal(0, pushes);
            Assert.Equal(0f, V.GetFront().rigidbody.velocity.x, 2);
            At(max + 1f, 10);
            Assert.True(pushes > 0);
            Assert.True(V.GetFront().rigidbody.velocity.x > 0.5f);   // the front leash pulls to the right only
            Assert.True(rope.IsPlanted());
            // One unit past length plus offset, three frames are enough to break the rope.
            At(max + offset + 1f, 3);
            Assert.False(rope.IsPlanted());

            // planted past an obstacle on its collision layer it wraps corners round it; at their maximum it is let go
            var obstacle = new GameObject("Obstacle");
            obstacle.transform.position = rope.GetStart().position + Vector3.right * 3f;
            obstacle.AddComponent<BoxCollider>().size = Vector3.one * 0.5f;
            // The mask holds only the obstacle's layer bit. For example, layer 0 gives a mask of
            // 1.
            Set(rope, "collisionMask", (LayerMask)(1 << obstacle.layer), "maxCorners", 10);
            // Console output is captured to find the rope's message. It is restored in finally, so
            // a throwing plant does not leave later tests writing into this writer.
            var output = new System.IO.StringWriter();
            System.IO.TextWriter console = System.Console.Out;
            System.Console.SetOut(output);
            try
            {
                rope.PlantRope(marker);
                At(6f, 3);
            }
            finally
            {
                System.Console.SetOut(console);
            }
            Assert.False(rope.IsPlanted());
            Assert.Contains("reached maximum corners", output.ToString());
            // The message is expected alone, with no exception logged on the way.
            Assert.DoesNotContain("Exception", output.ToString());
        }

        [Fact]
        public void TheCollectorFillsItsSlotsWhileDownAndRefusesWithoutEnergy()
        {
            Game.StartInVehicle();
            VehicleItemCollector collector = V.modules.itemCollector;
            VehicleMotorEnergy energy = V.modules.motor.GetEnergy();
            var slots = (CollectorSlot[])Get(collector, "slots");
            // Counts the used slots anew on each call.
            int used() => System.Array.FindAll(slots, s => s.IsUsed()).Length;
            int noEnergy = 0;
            V.modules.motor.AddOnIndicateNoEnergyListener(() => noEnergy++);
            Item outside = GameObject.Find("ItemOutside").GetComponent<Item>(), inside = GameObject.Find("ItemInside").GetComponent<Item>();
            // The pipe's drop point is 3.5 left of the back module.
            float pipe = V.GetBack().transform.position.x - 3.5f;

            collector.ToogleCollector();                           // switched off and on again while its pipe moves: it moves again
            collector.SetActive(false);
            collector.SetActive(true);
            collector.ToogleCollector();
            Assert.True(Game.RunUntil(() => Get(collector, "state").Equals(ItemCollectorState.Down), 60));
            float full = energy.GetValue();
            Place(outside, pipe, 0.5f);
            // Unity's == on Vector3 compares approximately, so the item only has to reach its
            // slot's position up to a tiny error.
            Assert.True(Game.RunUntil(() => used() == 1 && outside.transform.position == slots[0].GetPosition(), 300));
            Assert.True(energy.GetValue() < full);                 // down, it drains energy
            while (API.Character.transform.position.x > -3.5f) Game.Input("left");
            Game.Input("none 10", "take");                         // the character takes the item out of the first slot
            Assert.Same(outside, API.Character.GetHoldingItem());
            Assert.Equal(0, used());

            // Reducing the energy by its own value empties it, whatever it held.
            energy.ReduceValue(energy.GetValue());
            collector.ToogleCollector();
            // Toggling with no energy calls the no-energy listener once and leaves the collector
            // Down.
            Assert.Equal(1, noEnergy);
            Assert.Equal(ItemCollectorState.Down, Get(collector, "state"));
            Place(inside, pipe, 0.5f);
            Game.Input("none 60");
            Assert.Equal(0, used());                               // no energy: the item waits in the queue
            // An energy of 10 is enough for the waiting item to go in.
            energy.IncreaseValue(10f);
            Assert.True(Game.RunUntil(() => used() == 1, 120));
        }

        [Fact]
        public void TheRampAnchorsAtRestAndOpensOrClosesWhileMoving()
        {
            Game.StartInVehicle();
            VehicleRamp ramp = V.modules.ramp;
            object State() => Get(ramp, "state");
            Rigidbody rampCase = ((Transform)Get(ramp, "rampCase")).GetComponent<Rigidbody>();
            Assert.True(Game.RunUntil(() => State().Equals(VehicleRampState.Closed), 200));

            // At rest, entering anchors the ramp with a non-kinematic case, and leaving keeps it
            // anchored.
            ramp.PlayerEnter();
            Assert.Equal(VehicleRampState.Anchor, State());
            Assert.False(rampCase.isKinematic);
            ramp.PlayerExit();
            Assert.Equal(VehicleRampState.Anchor, State());

            Game.Input("right 200");                               // the character pushes the engine lever
            Assert.True(V.modules.motor.GetSpeed() > 1f);
            // While the vehicle moves, entering opens the ramp instead, and its case turns
            // kinematic.
            ramp.PlayerEnter();
            Assert.True(Game.RunUntil(() => State().Equals(VehicleRampState.Open), 120));
            Assert.True(rampCase.isKinematic);
            ramp.PlayerExit();
            Assert.True(Game.RunUntil(() => State().Equals(VehicleRampState.Closed), 120));

            ramp.PlayerEnter();                                    // switched off while it opens (as a load does) and on again: it opens on
            Game.Input("none 10");
            Assert.Equal(VehicleRampState.Moving, State());
            ramp.SetActive(false);
            ramp.SetActive(true);
            Assert.True(Game.RunUntil(() => State().Equals(VehicleRampState.Open), 120));
            ramp.PlayerExit();
            Assert.True(Game.RunUntil(() => State().Equals(VehicleRampState.Closed), 120));
        }

        [Fact]
        public void TheWinchCordWindsTheFrontRopeInOnTheWinchAndSaysSoWithoutOne()
        {
            Game.StartInVehicle();
            var winch = (ConstructionWinch)Get(Object.FindObjectOfType<ConstructionRaft>(), "winch");
            Rope rope = V.modules.leashFront.GetRope();
            int notAttached = 0;
            ((UnityEngine.Events.UnityEvent)Get(V.modules.leashFront, "onWinchPullNotAttached")).AddListener(() => notAttached++);
            float X() => API.Character.transform.position.x;
            float Front() => V.GetFront().transform.position.x;
            void To(float x) { for (int i = 0; i < 3000 && X() < x; i++) Game.Input("right"); }
            To(3.1f);
            Game.Input("left 8", "none 5", "jump 3");
            To(Front() + 2.6f);                                    // under the winch cord
            Game.Input("none 10", "jump 20");
            // Pulling the cord with no rope on the winch raises onWinchPullNotAttached exactly
            // once.
            Assert.Equal(1, notAttached);
            Game.Input("none 120", "take");
            To(winch.transform.position.x - 0.5f);
            Game.Input("none 10", "take");
            Assert.Equal(WinchState.RopeAttached, winch.GetState());
            // The test waits until the front has nearly stopped before climbing onto it.
            Assert.True(Game.RunUntil(() => Mathf.Abs(V.GetFront().rigidbody.velocity.x) < 0.05f, 2000));
            for (int i = 0; i < 600 && X() > Front() + 3.2f; i++) Game.Input("left");
            Game.Input("jump 10", "jump+left 20", "none 150");      // up onto the front end
            for (int i = 0; i < 100 && X() > Front() + 2.6f; i++) Game.Input("left");
            float front = Front(), distance = rope.GetDistance();
            Game.Input("none 10", "jump 20", "none 100");
            // The rope is more than 1 shorter and the front more than 1 further right. No further
            // not-attached event is raised because the rope is attached.
            Assert.True(rope.GetDistance() < distance - 1f);
            Assert.True(Front() > front + 1f);
            Assert.Equal(1, notAttached);
        }

        [Fact]
        public void ACharacterUnderTheClosingRampIsFreed()
        {
            Game.StartInVehicle();
            // The character counts as a ghost when its body is on the host's ghost layer.
            bool Ghost() => API.Character.GetCharacterBody().gameObject.layer == FarLoneSails.Host.Scenes.GhostLayer;
            // Measured from the back module, so the thresholds still hold while the vehicle
            // drives.
            float X() => API.Character.transform.position.x - V.GetBack().transform.position.x;
            Game.Input("right 200");                               // the engine lever: the vehicle drives
            while (X() > -0.4f) Game.Input("left");                // onto the lift, up over the sail lever, down at the back end
            Game.Input("none 10", "jump 20");
            Assert.True(Game.RunUntil(() => V.modules.lift.state == VehicleLiftState.Up, 300));
            while (X() > -2.6f) Game.Input("left");
            Assert.True(Game.RunUntil(() => Get(V.modules.ramp, "state").Equals(VehicleRampState.Open), 200));
            V.modules.ramp.SetActive(false);                       // switched off and on (as a load does) with the character in it: it looks on
            V.modules.ramp.SetActive(true);
            while (X() > -3.3f) Game.Input("left");                // off the back, under the ramp, still in its near area
            Assert.True(Game.RunUntil(Ghost, 200));                // the stuck check turns it ghost there
            Assert.True(Game.RunUntil(() => Get(V.modules.ramp, "state").Equals(VehicleRampState.Moving), 60));   // the ramp lets it go and closes
            Assert.True(Game.RunUntil(() => !Ghost(), 200));       // out from under it, a character again
            float x = API.Character.transform.position.x;
            Game.Input("none 180");                                // the ladder lets it go: it stands while the vehicle drives on
            Assert.Equal(x, API.Character.transform.position.x, 1);
            Assert.Equal(VehicleRampState.Closed, Get(V.modules.ramp, "state"));   // nobody at the back end
        }

        [Fact]
        public void WithTheNewWheelsOnTheVehicleStandsStillAndTheRampStaysAnchored()
        {
            Game.Start();                                          // a tour: oven, radio, wheel station, back, off the back end
            // The script is split into single steps, like the argument lists in the other tests.
            Game.Input((
                "none 750;key:Space 2;none 900;right 30;right 12;right 20;jump;none 30;left 15;none 150;right 2;none 5;take;" +
                "none 10;right 8;none 5;take;none 60;jump;none 200;left 60;none 10;left+jump 40;left 20;left 20;left 20;" +
                "left 100;left 50;none 10;take;none 10;left 40;none 5;take;none 10;left 60;left 60;left 60;left 60;none 30;" +
                "left 60;left 40;none 30;left 40;none 60;zoomin 10;none 30;left 60;none 40;left 22;none 40;right 10;none 60;" +
                "right 40;none 60;left 40;none 60;right 40;none 60;left 40;none 60;right 200;right 200;right 200;right 120;" +
                "none 10;left 10;none 10;jump+right 10;right 20;none 10;jump+right 12;right 40;right 40;right 16;none 5;take;" +
                "none 30;left 50;none 10;left+jump 40;left 20;left 20;left 20;none 10;left 10;none 10").Split(';'));
            // Every one of the 200 steps is checked: the speed stays under 0.2 in either
            // direction, and the ramp stays anchored.
            for (int i = 0; i < 200; i++)
            {
                Game.Input("none");
                Assert.True(Mathf.Abs(V.modules.motor.GetSpeed()) < 0.2f);
                Assert.Equal(VehicleRampState.Anchor, Get(V.modules.ramp, "state"));
            }
        }

        [Fact]
        public void TheRampClosedAfterHangingAnchoredDoesNotBrakeTheVehicle()
        {
            Game.StartInVehicle();
            float X() => API.Character.transform.position.x;
            while (X() > -3.4f) Game.Input("left");                // onto the lift, up over the sail lever, down at the back end
            Game.Input("none 10", "jump 20");
            Assert.True(Game.RunUntil(() => V.modules.lift.state == VehicleLiftState.Up, 300));
            while (X() > -5.5f) Game.Input("left");
            Game.Input("none 60", "left 40", "none 20");            // the ramp hangs anchored; off the back over it
            Assert.Equal(VehicleRampState.Anchor, Get(V.modules.ramp, "state"));
            Game.Input("right 30", "none 10", "left 10", "none 10", "jump+right 10", "right 20", "none 10", "jump+right 12", "right 640");
            Assert.Equal(VehicleRampState.Closed, Get(V.modules.ramp, "state"));
            // Above 30 is the same speed the other driving tests reach, so the closed ramp does
            // not hold the vehicle back.
            Assert.True(V.modules.motor.GetSpeed() > 30f);         // back at the engine lever the vehicle drives as fast as ever
        }

        [Fact]
        public void AFourthItemWaitsWhileTheCollectorIsFullAndGoesInWhenASlotEmpties()
        {
            Game.Start();                                          // the host's walk-through, as a user plays it
            Game.Input("none 750", "key:Space 2", "none 900", "right 56", "none 10", "take", "left 75", "none 10", "jump 20", "none 120",
                "left 70", "right 3", "none 10", "take",           // the front floor's item over the lift and dropped behind the vehicle
                "left 210", "none 10", "take", "right 200", "none 10", "take", "left 80", "none 10", "take", "right 80", "none 10", "take",
                "right 20", "none 10", "jump 10", "jump+right 20", "none 30", "right 20", "none 10", "jump 10", "jump+right 20",
                "right 60", "none 10", "jump 20", "none 100");     // radio and outside item beside it, up, over the sail lever, the cord
            var slots = (CollectorSlot[])Get(V.modules.itemCollector, "slots");
            int used() => System.Array.FindAll(slots, s => s.IsUsed()).Length;
            Item fourth = GameObject.Find("ItemByPipe").GetComponent<Item>();
            Assert.Equal(3, used());
            Game.Input("left 60", "none 10", "jump 10", "jump+left 20", "left 50", "none 10", "take", "right 5", "none 10", "take", "none 60");
            // The collector holds three items, so the fourth waits in the queue rather than taking
            // a slot.
            Assert.False(fourth.IsUsed());                         // dropped into the pipe while full: it waits in the queue
            Assert.Contains(fourth, (System.Collections.Generic.List<Item>)Get(V.modules.itemCollector, "itemQueue"));
            Game.Input("right 20", "none 10", "jump 10", "jump+right 20", "right 20", "none 10", "jump 10", "jump+right 20", "none 10", "take");
            Assert.NotNull(API.Character.GetHoldingItem());        // out of the first slot, from the lift
            Assert.True(Game.RunUntil(() => fourth.IsUsed() && used() == 3, 300));
        }

        [Fact]
        public void ALeashRopeShortenedByTheWallCheckHasItsLengthBackWhenItBreaks()
        {
            Game.StartInVehicle();
            VehicleLeash leash = V.modules.leashFront;
            Rope rope = leash.GetRope();
            float max = rope.GetMaxDistance();
            Set(leash, "enableWallCheck", true);
            var wall = new GameObject("Wall").AddComponent<BoxCollider>();
            wall.transform.position = rope.GetStart().position + new Vector3(3.5f, 0f, 0f);
            // Placed just beside the leash's start, so take grabs this rope.
            API.Character.Teleport(rope.GetStart().position + new Vector3(-0.3f, -1.3f, 0f));
            Game.Input("none 10", "take");
            Assert.Same(rope, API.Character.GetRope());
            Assert.True(Game.RunUntil(() => rope.GetMaxDistance() < max - 1f, 300));   // a wall ahead: the rope shortens
            // A jump of 40 is far past any rope length, so the rope breaks within 10 frames.
            API.Character.Teleport(API.Character.transform.position + new Vector3(-40f, 0f, 0f));
            Assert.True(Game.RunUntil(() => !rope.IsPlanted(), 10));                  // far off, it breaks
            Game.Input("none 10");
            // Exact equality with the length read before the wall check shortened it.
            Assert.Equal(max, rope.GetMaxDistance());
        }
    }
}
