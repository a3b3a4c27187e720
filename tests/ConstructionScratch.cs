using System;
using System.IO;
using Alvitec.FarLoneSails;
using FarLoneSails.Host;
using UnityEngine;
using Xunit;

namespace FarLoneSails.Tests
{
    public class ConstructionScratch
    {
        static void Do(string what)
        {
            var v = API.Vehicle;
            switch (what)
            {
                case "toggle": v.modules.itemCollector.ToogleCollector(); break;
                case "item": { var it = GameObject.Find("ItemOutside"); it.transform.position = new Vector3(v.GetBack().transform.position.x - 3.5f, 0.5f, 0); break; }
                case "noenergy": v.modules.motor.GetEnergy().ReduceValue(100f); break;
                case "pull": v.modules.leashFront.PullRope(); break;
                case "raft": UnityEngine.Object.FindObjectOfType<ConstructionRaft>().StartRaft(); break;
                case "rampenter": v.modules.ramp.PlayerEnter(); break;
                case "rampexit": v.modules.ramp.PlayerExit(); break;
                case "tpv": foreach (var p in new VehiclePart[] { v.GetFront(), v.GetBack() }) { p.rigidbody.position += new Vector3(15f, 0, 0); p.transform.position = p.rigidbody.position; } break;
                case "tpleash": API.Character.transform.position = new Vector3(v.GetFront().transform.position.x + 2.3f, 0.5f, 0f); break;
                case "tpwinch": API.Character.transform.position = new Vector3(37.5f, 0.05f, 0f); break;
                case "tp": API.Character.transform.position = new Vector3(-8f, 0.1f, 0f); break;
            }
        }

        [Fact]
        public void Scratch()
        {
            var log = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(log);
            try
            {
                Game.Start();
                Assert.True(Game.RunUntil(() => API.Vehicle != null && API.Vehicle.IsReady() && API.Character != null, 1500));
                foreach (string line in File.ReadAllLines("/tmp/cons/in.txt"))
                {
                    if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
                    if (line.StartsWith("do ")) Do(line.Substring(3)); else Program.Run(line);
                    log.WriteLine("> " + line + " | " + Program.Status() + Scenes.ConstructionStatus() + " item " + GameObject.Find("ItemOutside").transform.position + " d " + API.Vehicle.modules.leashBack.GetRope().GetDistance() + " q " + ((System.Collections.IList)FarLoneSails.Host.SceneKit.Get(API.Vehicle.modules.itemCollector, "itemQueue")).Count + " trig " + ((Collider)FarLoneSails.Host.SceneKit.Get(API.Vehicle.modules.itemCollector, "triggerCollider")).enabled);
                }
            }
            finally
            {
                Console.SetOut(console);
                File.WriteAllText("/tmp/cons/out.txt", log.ToString());
            }
        }
    }
}
