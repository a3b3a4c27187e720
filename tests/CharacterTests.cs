// The character walks, jumps, takes, carries, drops items, rides in the vehicle.
using System;
using Alvitec.FarLoneSails;
using Alvitec.RopeSystem;
using Alvitec.SideScrollerCharacterController;
using UnityEngine;
using Xunit;
using static FarLoneSails.Host.SceneKit;

namespace FarLoneSails.Tests
{
    public class CharacterTests
    {
        /// <summary>
        /// Each of these properties is evaluated anew on every access, so after the game is started
        /// or reloaded they point at the current character, its position and its motor.
        /// </summary>
        static Character C => API.Character;
        static Vector3 P => C.transform.position;
        static CharacterMotor Motor => C.GetComponent<CharacterMotor>();

        /// <summary>
        /// This starts the game with the character inside the vehicle and idles with "none 30" so
        /// the scene settles before a test reads positions or states. Being internal, other test
        /// classes in the assembly can call it too.
        /// </summary>
        internal static void StartInVehicle()
        {
            Game.StartInVehicle();
            Game.Input("none 30");
        }

        /// <summary>
        /// This feeds dir one input at a time until the predicate holds. The predicate is checked
        /// before each input, so no input is given if it already holds. The cap of 300 keeps a test
        /// from looping forever; when the cap is reached the method returns silently, and the
        /// caller's next assertion is what fails.
        /// </summary>
        internal static void Walk(string dir, Func<bool> until)
        {
            for (int i = 0; i < 300 && !until(); i++) Game.Input(dir);
        }

        [Fact]
        public void TheCharacterWalksTakesAnItemDropsItAndJumpsInTheVehicle()
        {
            StartInVehicle();
            // Get reads the character's "position" field by name; it is cast to the enum to
            // compare it with OnVehicle.
            Assert.Equal(CharacterPosition.OnVehicle, (CharacterPosition)Get(C, "position"));
            float x = P.x;
            Game.Input("right 10");
            Assert.Equal(CharacterMotorState.WalkingRight, Motor.GetState());
            Walk("right", () => P.x > 0.2f);
            // The character must have gone more than 2 units right of where it started.
            Assert.True(P.x > x + 2f);

            // The first take picks up the item inside the vehicle; the second take, three lines
            // down, puts it down again.
            Game.Input("take", "none 10");
            Item item = C.GetHoldingItem();
            Assert.Equal("ItemInside", item.name);
            Game.Input("take", "none 60");
            Assert.Null(C.GetHoldingItem());
            Vector3 dropped = item.transform.position;
            Game.Input("none 60");
            // After idling, the dropped item may have moved less than 0.05 from where it was let
            // go.
            Assert.True(Vector3.Distance(dropped, item.transform.position) < 0.05f);

            float y = P.y;
            Game.Input("jump", "none 10");
            // Within ten idle steps of the jump the character is more than 0.3 above its standing
            // height.
            Assert.True(P.y > y + 0.3f);
            Game.Input("none 60");
            // It has landed back at the same height, compared to 2 decimal places, and its motor
            // is idle again.
            Assert.Equal(y, P.y, 2);
            Assert.Equal(CharacterMotorState.Idle, Motor.GetState());
            Assert.True(C.transform.IsChildOf(API.Vehicle.transform)); // rides on the vehicle's floor
        }

        [Fact]
        public void AJumpOnTheDrivingVehicleLandsOnItsFloor()
        {
            Game.Start();
            // This scripted run starts the vehicle driving, and the next line asserts that its
            // speed is above 25.
            Game.Input("none 750", "key:Space 2", "none 900", "right 56", "none 10", "take", "none 10", "take", "none 30", "jump", "none 240", "right 390", "none 10");
            Assert.True(API.Vehicle.modules.motor.GetSpeed() > 25f);
            for (int i = 0; i < 5; i++)   // from the floor or its copy (moved by its transform), whichever it stands on
            {
                Game.Input("jump", "none 70");
                // Each jump lands back at floor height, between 0.4 and 0.5, somewhere from 2.9
                // behind the vehicle's back to 2.9 past its front.
                Assert.InRange(P.y, 0.4f, 0.5f);
                Assert.InRange(P.x, API.Vehicle.GetBack().transform.position.x - 2.9f, API.Vehicle.GetFront().transform.position.x + 2.9f);
            }
        }

        [Fact]
        public void StandingStillOnTheDrivingVehiclesFrontFloorRidesAlong()
        {
            Game.Start();
            Game.Input("none 750", "key:Space 2", "none 900", "right 56", "none 10", "take", "none 10", "right 390");
            // The offset is measured from the front part, which moves with the vehicle. After
            // idling it must stay within ±0.5, so the character is carried along rather than left
            // behind.
            float offset = P.x - API.Vehicle.GetFront().transform.position.x;
            Game.Input("none 120");
            Assert.InRange(P.x - API.Vehicle.GetFront().transform.position.x, offset - 0.5f, offset + 0.5f);
            Assert.InRange(P.y, 0.4f, 0.5f);
        }

        [Fact]
        public void TheGroundBehindTheVehicleSetsTheWalkSoundsSurfaceOnTheCharactersFmodEvent()
        {
            StartInVehicle();
            var walk = (Alvitec.FmodEventParameter)Get(C.GetComponent<CharacterSound>(), "walkSurfaceParameter");
            Assert.Equal("event:/Character", Get(walk.GetSource(), "eventPath"));
            // This reads the parameter dictionary on each call, so it gives the current surface
            // value. It throws if the key is missing.
            float Surface() => ((System.Collections.Generic.Dictionary<string, float>)Get(walk.GetSource(), "parameters"))["WalkSurfaceParameter"];
            Assert.Equal(0f, Surface());
            // This is a spot on the ground behind the vehicle. After ten steps the surface value
            // there must be 1.
            C.Teleport(new Vector3(-12f, 0.1f, 0f));
            Game.Input("none 10");
            Assert.Equal(1f, Surface());
            Walk("right", () => P.x > -6.5f);   // off the ground's surface, at the vehicle's back end
            Assert.Equal(0f, Surface());
        }

        internal static Item NewItem(string name, Vector3 at)
        {
            // The item is given a 0.4 box collider and a kinematic rigidbody on the host's item
            // layer; being kinematic, it stays exactly where it is placed.
            var go = new GameObject(name) { layer = FarLoneSails.Host.Scenes.ItemLayer };
            go.transform.position = at;
            go.AddComponent<BoxCollider>().size = Vector3.one * 0.4f;
            go.AddComponent<Rigidbody>().isKinematic = true;
            return go.AddComponent<Item>();
        }

        [Fact]
        public void TakePicksTheClosestItemInTheLookDirectionDropsFarItemsAndNothingWhileHoldingARope()
        {
            StartInVehicle();
            // Removing the vehicle's own item leaves the two new items as the only ones nearby.
            UnityEngine.Object.Destroy(GameObject.Find("ItemInside"));
            Walk("right", () => P.x > -0.6f); // past the hydrant, looking right
            Game.Input("none 20");
            Vector3 at = P + Vector3.up * 0.3f;
            // "Behind" is 0.3 to the left and "Ahead" is 0.6 to the right. So distance alone would
            // pick "Behind", but with the character looking right, "Ahead" is taken.
            Item behind = NewItem("Behind", at + Vector3.left * 0.3f), ahead = NewItem("Ahead", at + Vector3.right * 0.6f);
            Game.Input("none 2");
            Game.Input("take", "none 2");
            Assert.Equal(ahead, C.GetHoldingItem()); // the one behind is closer
            Game.Input("take", "none 2");

            // an item noticed and then carried beyond reach (4) is dropped from the list; the nearer one is taken
            ahead.transform.position += new Vector3(6f, 0f, 0f);
            var near = (System.Collections.Generic.List<Item>)Get(C, "nearbyItems");
            Assert.Contains(ahead, near);
            // OnTake is called directly, not through input, so the list is pruned during this very
            // call. "Ahead" is now 6.6 away, past the reach of 4, and is dropped from the list.
            C.OnTake(C);
            Assert.DoesNotContain(ahead, near);
            Assert.Equal(behind, C.GetHoldingItem());
            Game.Input("take", "none 2");

            // while the character holds a rope, take takes nothing
            C.SetRope(new GameObject("Rope").AddComponent<Rope>());
            Game.Input("take", "none 2");
            Assert.Null(C.GetHoldingItem());
        }
    }
}
