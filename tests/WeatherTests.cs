// Weather: the zones of the host's scene, WeatherProperty transitions and loops, FindLastWeather, lightning, hail and the sandstorm.
using System.Collections.Generic;
using System.Linq;
using Alvitec.FarLoneSails;
using UnityEngine;
using Xunit;
using static FarLoneSails.Host.SceneKit;

namespace FarLoneSails.Tests
{
    public class WeatherTests
    {
        /// <summary>
        /// GameObject.Find gives null for a missing name, so a missing zone throws on GetComponent.
        /// </summary>
        static Weather Zone(string name) => GameObject.Find(name).GetComponent<Weather>();
        static float Wind => API.WeatherSystem.GetWindSpeed();
        /// <summary>
        /// The condition never holds, so RunUntil runs the full frame count and its result is
        /// ignored.
        /// </summary>
        static void Run(int frames) => Game.RunUntil(() => false, frames);

        /// <summary>
        /// Waits up to 1500 frames for a current weather, then returns the two zones the tests
        /// compare.
        /// </summary>
        static (Weather start, Weather storm) StartInWorld()
        {
            Game.Start();
            Assert.True(Game.RunUntil(() => API.WeatherSystem != null && API.WeatherSystem.GetCurrentWeahter() != null, 1500));
            return (Zone("WeatherStart"), Zone("WeatherStorm"));
        }

        /// <summary>
        /// Records the wind once after each frame, so tests can check the steps between frames and
        /// the range.
        /// </summary>
        static List<float> Winds(int frames)
        {
            var winds = new List<float>();
            for (int i = 0; i < frames; i++) { EngineLoop.RunFrame(); winds.Add(Wind); }
            return winds;
        }

        [Fact]
        public void DrivingIntoTheStormTurnsTheTailWindIntoAHeadWindSmoothly()
        {
            var (start, storm) = StartInWorld();
            // Exactly 4 at once, because the start zone is loaded without transition.
            Assert.Equal(4f, Wind);
            // the character walks right into the engine lever and holds it until the vehicle passes the storm's trigger
            for (int i = 0; i < 1500 && storm.state != WeatherState.Loaded; i++) Game.Input("right");
            // Once the storm is loaded the start zone is unloaded, yet the wind is still above 3,
            // so the change has not jumped.
            Assert.Same(storm, API.WeatherSystem.GetCurrentWeahter());
            Assert.Equal(WeatherState.Unloaded, start.state);
            Assert.True(Wind > 3f);
            List<float> winds = Winds(240);
            // No step between two frames may reach 0.15, and after 240 frames the wind must be
            // near the storm's -3.
            Assert.All(winds.Zip(winds.Skip(1), (a, b) => Mathf.Abs(b - a)), step => Assert.True(step < 0.15f));
            Assert.InRange(winds.Last(), -3.5f, -2.5f);
        }

        [Fact]
        public void AfterTheStormAndItsLightningTheBackgroundShowsTheStormsSprite()
        {
            var (_, storm) = StartInWorld();
            Game.RunUntil(() => API.Vehicle != null && API.Vehicle.IsReady());
            API.Vehicle.modules.motorUpgrade.SetActive(true); // the wheel station's new wheels: the fastest way into the storm
            var lightning = GameObject.Find("Lightning").GetComponent<WeatherLightning>();
            int hits = 0;
            // Input stops at the first strike; afterwards the background must use the same sprite
            // as the storm's background property.
            lightning.onLightningHit.AddListener(() => hits++);
            for (int i = 0; i < 1500 && hits == 0; i++) Game.Input("right");
            Run(60); // past the flash
            Assert.Equal(1, hits);
            Assert.Same(storm.GetComponentInChildren<WeatherPropertyBackground>().sprite,
                Object.FindObjectOfType<WeatherBackgroundEngine>().GetBackgroundSprite());
        }

        [Fact]
        public void TheStormAndTheSandstormGiveTheirMusicCues()
        {
            StartInWorld();
            // Reads the private parameters dictionary of the music event held in the sound manager
            // field of that name.
            float Param(string music, string name) => ((Dictionary<string, float>)Get(Get(API.SoundManager, music), "parameters"))[name];
            var ash = (Alvitec.FmodEvent)Get(API.SoundManager, "musicAshestorm");
            float atBolt = -1f;
            // Captures the thunderstorm intensity at the moment of the bolt.
            GameObject.Find("Lightning").GetComponent<WeatherLightning>().onLightningHit.AddListener(() => atBolt = Param("musicThunderstorm", "StormIntensity"));
            Game.RunUntil(() => API.Vehicle != null && API.Vehicle.IsReady());
            API.Vehicle.modules.motor.GetEnergy().SetValue(100f); // the fuel of the track's items
            for (int i = 0; i < 3000 && !ash.IsPlaying(); i++) Game.Input("right");  // to the sandstorm's start (x 110)
            // When the ashestorm music starts, its build-up must already be 1 and the thunderstorm
            // music must still be playing.
            Assert.Equal(1f, Param("musicAshestorm", "AshestormBuildUp"));
            Assert.True(((Alvitec.FmodEvent)Get(API.SoundManager, "musicThunderstorm")).IsPlaying());
            Assert.Equal(1f, Param("musicThunderstorm", "StormLightningStrike"));  // the storm's bolt
            Assert.Equal(0.5f, atBolt);                                             // struck before the hail
            Assert.Equal(1f, Param("musicThunderstorm", "StormIntensity"));         // which raised it after
            Assert.Equal(1f, Param("musicThunderstorm", "StormFadeOut"));          // the hail's end
        }

        [Fact]
        public void APropertyTransitionsThenLoopsUntilItsWeatherIsUnloaded()
        {
            var (start, storm) = StartInWorld();
            // the scene event call loads the new weather's properties, not only unloads the old one
            Object.FindObjectOfType<WeatherSystemControl>().LoadWeather(storm);
            Assert.Equal(WeatherState.Unloaded, start.state);
            Assert.Equal(WeatherState.Loaded, storm.state);
            // Dusk right after the load, before any transition frame has run.
            Assert.Equal(WeatherDayBrightness.Dusk, API.WeatherSystem.GetDayBrightness());

            // transition over 3 s: the wind falls steadily from 4 to -3, the light reaches night at its end
            List<float> winds = Winds(190);
            // Over the first 170 frames the wind never rises. At frame 90 it lies between -2 and
            // 3, it reaches exactly -3 at some frame, and by the end the light is night at
            // intensity 0.4.
            Assert.All(winds.Take(170).Zip(winds.Skip(1), (a, b) => b - a), step => Assert.True(step <= 0f));
            Assert.InRange(winds[90], -2f, 3f);
            Assert.Contains(-3f, winds);
            Assert.Equal(WeatherDayBrightness.Night, API.WeatherSystem.GetDayBrightness());
            Assert.Equal(0.4f, Object.FindObjectOfType<WeatherLightEngine>().light.intensity, 3);

            // loop: the storm's wind wanders by its noise around -3
            winds = Winds(600);
            // The loop keeps the wind within 0.5 of -3 but not constant.
            Assert.All(winds, w => Assert.InRange(w, -3.5f, -2.5f));
            Assert.True(winds.Max() - winds.Min() > 0.01f);

            // unloading stops the loop; loading without transition sets the values at once and starts no loop
            start.Load(true);
            // All 300 frames must read exactly 4, so nothing of the storm still moves the wind.
            Assert.Equal(WeatherState.Unloaded, storm.state);
            Assert.All(Winds(300), w => Assert.Equal(4f, w));
        }

        [Fact]
        public void AtStartTheNearestWeatherBehindTheVehicleIsLoadedWithoutTransition()
        {
            var (start, storm) = StartInWorld();
            // At start the start zone is current and loaded, with its wind of 4 and day
            // brightness.
            Assert.Same(start, API.WeatherSystem.GetCurrentWeahter());
            Assert.Equal(WeatherState.Loaded, start.state);
            Assert.Equal(WeatherState.Unloaded, storm.state);
            Assert.Equal(4f, Wind);
            Assert.Equal(WeatherDayBrightness.Day, API.WeatherSystem.GetDayBrightness());

            // from far ahead the storm is the nearest behind; from before the first zone nothing is found
            API.WeatherSystem.FindLastWeather(new Vector3(100f, 0f, 0f));
            // From x 100 the storm becomes current, and its wind of -3 applies at once.
            Assert.Same(storm, API.WeatherSystem.GetCurrentWeahter());
            Assert.Equal(-3f, Wind);
            // From x -20 no zone lies behind, so the storm stays current and loaded.
            API.WeatherSystem.FindLastWeather(new Vector3(-20f, 0f, 0f));
            Assert.Same(storm, API.WeatherSystem.GetCurrentWeahter());
            Assert.Equal(WeatherState.Loaded, storm.state);
        }

        [Fact]
        public void LightningStrikesOnceWithFlashBoltAndDamage()
        {
            StartInWorld();
            var lightning = GameObject.Find("Lightning").GetComponent<WeatherLightning>();
            VehicleModuleHealth sail = API.Vehicle.modules.sail.GetHealth();
            // With no chance of fire, the strike's own damage is the only health loss.
            sail.SetChanceOfFire(0f);
            Rigidbody front = API.Vehicle.GetFront().rigidbody;
            Light sun = Object.FindObjectOfType<WeatherLightEngine>().light;
            float intensity = sun.intensity;
            int hits = 0;
            lightning.onLightningHit.AddListener(() => hits++);

            // After 5 frames the sun must be at 8 and the bolt's line shown; 60 frames later both
            // must be back, with the sail's health at 85.
            lightning.OnRigidbodyEnterProxy(front);
            Run(5);
            Assert.Equal(8f, sun.intensity);
            Assert.True(lightning.lightningEffect.GetComponent<LineRenderer>().enabled);
            Run(60);
            Assert.Equal(intensity, sun.intensity);
            Assert.False(lightning.lightningEffect.GetComponent<LineRenderer>().enabled);
            Assert.Equal(85f, sail.GetValue());

            // Leaving and entering again must not strike a second time, so the count stays 1 and
            // the health 85.
            lightning.OnRigidbodyExitProxy(front);
            lightning.OnRigidbodyEnterProxy(front);
            Run(60);
            Assert.Equal(1, hits);
            Assert.Equal(85f, sail.GetValue());
        }

        [Fact]
        public void HailDamagesOnlyWhileAPartOfTheVehicleIsInside()
        {
            StartInWorld();
            var hail = GameObject.Find("Hail").GetComponent<WeatherHail>();
            VehicleModuleHealth sail = API.Vehicle.modules.sail.GetHealth(), cabin = API.Vehicle.modules.cabin.GetHealth();
            sail.SetChanceOfFire(0f);
            cabin.SetChanceOfFire(0f);
            Rigidbody front = API.Vehicle.GetFront().rigidbody, back = API.Vehicle.GetBack().rigidbody;
            // Both modules together, 200 when undamaged.
            float Total() => sail.GetValue() + cabin.GetValue();

            // 300 frames without hail must cost nothing.
            Run(300);
            Assert.Equal(200f, Total());
            // With both ends inside, the total must drop by at least 4 in 300 frames. With only
            // the back inside it keeps dropping, and with neither inside it stays fixed.
            hail.OnRigidbodyEnterProxy(front);
            hail.OnRigidbodyEnterProxy(back);
            Run(300);
            float inside = Total();
            Assert.True(inside <= 196f);
            hail.OnRigidbodyExitProxy(front);
            Run(300);
            float half = Total();
            Assert.True(half < inside);
            hail.OnRigidbodyExitProxy(back);
            Run(600);
            Assert.Equal(half, Total());

            // a hail without damages waits between its shakes too (it does not hold the frame)
            Set(hail, "damages", new VehicleModuleDamage[0]);
            // Runs the enter call on a background thread that must return within 5 s; with an
            // empty damage list the 300 frames then change no health.
            var enter = new System.Threading.Thread(() => hail.OnRigidbodyEnterProxy(front)) { IsBackground = true };
            enter.Start();
            Assert.True(enter.Join(5000));
            Run(300);
            hail.OnRigidbodyExitProxy(front);
            Assert.Equal(half, Total());
        }

        [Fact]
        public void TheSandstormsBackDamagesOnlyWhileTheVehicleIsInIt()
        {
            StartInWorld();
            var sandstorm = Object.FindObjectOfType<WeatherSandstorm>();
            VehicleModuleHealth cabin = API.Vehicle.modules.cabin.GetHealth();
            cabin.SetChanceOfFire(0f);
            sandstorm.Trigger();                      // its cloud starts far ahead of the vehicle
            sandstorm.OnTriggerBackEnter(true);       // the cloud's back box over the vehicle
            Run(60);
            float inside = cabin.GetValue();
            // 60 frames under the back box must cost cabin health; after leaving, the value must
            // stay where it was.
            Assert.True(inside < 100f);
            sandstorm.OnTriggerBackEnter(false);      // and past it, the front box not reached
            Run(60);
            Assert.Equal(inside, cabin.GetValue());
        }
    }
}
