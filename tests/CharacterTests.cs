// The character walks, jumps, takes, carries and drops items and rides in the vehicle (issue 8).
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
        static Character C => API.Character;
        static CharacterMotor Motor => C.GetComponent<CharacterMotor>();

        internal static void StartInVehicle()
        {
            Game.Start();
            Assert.True(Game.RunUntil(() => API.Vehicle != null && API.Vehicle.IsReady() && API.Character != null, 1500));
            Game.Input("none 30");
        }

        internal static void Walk(string dir, Func<bool> until)
        {
            for (int i = 0; i < 300 && !until(); i++) Game.Input(dir);
        }

        [Fact]
        public void TheCharacterWalksTakesAnItemDropsItAndJumpsInTheVehicle()
        {
            StartInVehicle();
            Assert.Equal(CharacterPosition.OnVehicle, (CharacterPosition)Get(C, "position"));
            float x = C.transform.position.x;
            Game.Input("right 10");
            Assert.Equal(CharacterMotorState.WalkingRight, Motor.GetState());
            Walk("right", () => C.transform.position.x > 0.2f);
            Assert.True(C.transform.position.x > x + 2f);

            Game.Input("take", "none 10");
            Item item = C.GetHoldingItem();
            Assert.Equal("ItemInside", item.name);
            Game.Input("take", "none 60");
            Assert.Null(C.GetHoldingItem());
            Vector3 dropped = item.transform.position;
            Game.Input("none 60");
            Assert.True(Vector3.Distance(dropped, item.transform.position) < 0.05f);
            Assert.False(item.IsTaken());

            float y = C.transform.position.y;
            Game.Input("jump", "none 10");
            Assert.True(C.transform.position.y > y + 0.3f);
            Game.Input("none 60");
            Assert.Equal(y, C.transform.position.y, 2);
            Assert.Equal(CharacterMotorState.Idle, Motor.GetState());
            Assert.True(C.transform.IsChildOf(API.Vehicle.transform));    // rides on the vehicle's floor
        }

        static Item NewItem(string name, float dx)
        {
            var go = new GameObject(name) { layer = FarLoneSails.Host.Scenes.ItemLayer };
            go.transform.position = C.transform.position + new Vector3(dx, 0.3f, 0f);
            go.AddComponent<BoxCollider>().size = Vector3.one * 0.4f;
            go.AddComponent<Rigidbody>().isKinematic = true;
            return go.AddComponent<Item>();
        }

        [Fact]
        public void TakePicksTheClosestItemInTheLookDirectionDropsFarItemsAndNothingWhileHoldingARope()
        {
            StartInVehicle();
            UnityEngine.Object.Destroy(GameObject.Find("ItemInside"));
            Walk("right", () => C.transform.position.x > -0.6f);  // past the hydrant, looking right
            Game.Input("none 20");
            Item behind = NewItem("Behind", -0.3f), ahead = NewItem("Ahead", 0.6f);
            Game.Input("none 2");
            Game.Input("take", "none 2");
            Assert.Equal(ahead, C.GetHoldingItem());             // the one behind is closer
            Game.Input("take", "none 2");

            // an item noticed and then carried beyond reach (4) is dropped from the list; the nearer one is taken
            ahead.transform.position += new Vector3(6f, 0f, 0f);
            var near = (System.Collections.Generic.List<Item>)Get(C, "nearbyItems");
            Assert.Contains(ahead, near);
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
