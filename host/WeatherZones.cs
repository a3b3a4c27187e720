// Weather: the WeatherSystem with its light and background engines, and two weather zones along the track;
// the weather's music cues.
using Alvitec.FarLoneSails;
using Alvitec.Toolset;
using UnityEngine;
using static FarLoneSails.Host.SceneKit;

namespace FarLoneSails.Host
{
    public static partial class Scenes
    {
        /// <summary>Zone 1 "WeatherStart" (behind the vehicle's start: tail wind +4, day), zone 2 "WeatherStorm" (ahead: head wind -3, night,
        /// a lightning strike 45 m in and hail over the next stretch).</summary>
        static partial void WeatherZones(GameObject world)
        {
            GameObject root = Obj("Weather", world.transform);
            Vehicle vehicle = world.GetComponentInChildren<Vehicle>(true);
            // The vehicle's positions are read once here. Zones placed from them stay put when the
            // vehicle moves.
            float back = vehicle.GetBack().transform.position.x, front = vehicle.GetFront().transform.position.x;
            // One bit per layer. Front on layer 9 and back on 10 give 1536, and both on one layer
            // give a single bit.
            int vehicleMask = (1 << vehicle.GetFront().gameObject.layer) | (1 << vehicle.GetBack().gameObject.layer);

            GameObject sys = Obj("WeatherSystem", root.transform);
            // The sound parts are filled in by FmodParts under "Ambience/Wind".
            FmodParts(Add<WeatherSystem>(sys), "Ambience/Wind");   // event:/Ambience/Wind with WindForce and WindExposure (host/SoundAndTexts.cs)
            Add<WeatherSystemControl>(sys);

            GameObject sun = Obj("Sun", root.transform, 0, 50);
            Add<Light>(sun).type = LightType.Directional;
            Add<WeatherLightEngine>(sun);   // its transform and light filled by its build step (OnPostProcess)

            GameObject bg = Obj("Background", root.transform, 0, 10);
            Add<WeatherBackgroundEngine>(bg, "cam", GameObject.Find("Camera"), "spriteBackground", Add<SpriteRenderer>(bg),
                "rendererParallax1", Add<MeshRenderer>(Obj("Parallax1", bg.transform)), "rendererParallax2", Add<MeshRenderer>(Obj("Parallax2", bg.transform)));
            bg.GetComponent<SpriteRenderer>().sprite = WeatherSprite("Sky");

            // The zone's trigger starts at its x and is 2 m wide, so it spans back - 6 .. back -
            // 4.
            WeatherZone(root, "WeatherStart", back - 6f, vehicleMask, 4f, 0f, 1.2f, WeatherDayBrightness.Day, new Color(0.8f, 0.85f, 1f), 0.002f);
            // Storm trigger spans front + 20 .. front + 22.
            Weather storm = WeatherZone(root, "WeatherStorm", front + 20f, vehicleMask, -3f, 0.5f, 0.4f, WeatherDayBrightness.Night, new Color(0.3f, 0.3f, 0.4f), 0.01f);

            // Spans 45..47 m into the storm. At 50 km/h (13.9 m/s), the 3 s transition covers
            // about 41.7 m, less than 45.
            GameObject strike = WeatherBox(storm.transform, "Lightning", 45f, 2f, vehicleMask); // past the 3 s transition even at the top speed (50 km/h): a flash in it swaps the fading slots
            GameObject bolt = Obj("Bolt", strike.transform, 0, 40);
            Add<LineRenderer>(bolt);
            Add<WeatherLightningEffect>(bolt, "target", vehicle.GetFront().gameObject);
            var lightning = Add<WeatherLightning>(strike, "bgSprite", WeatherSprite("Flash"), "lightningEffect", bolt,
                "damages", new[] { WeatherDamage(VehicleModuleReference.Sail, 15f) });

            // Spans 50..70 m into the storm, after the bolt's 45..47.
            var hail = Add<WeatherHail>(WeatherBox(storm.transform, "Hail", 50f, 20f, vehicleMask), "damageInterval", new Vector2(1f, 2f),   // past the bolt, ending before the sandstorm
                "damages", new[] { WeatherDamage(VehicleModuleReference.Sail, 2f), WeatherDamage(VehicleModuleReference.Cabine, 2f) });

            // a sandstorm at the sand (x 130..170): started at x 110, its cloud (resting out of the way) follows the bezier track
            GameObject sand = Obj("Sandstorm", root.transform, 110f, 0f);
            // Relative to the Sandstorm object at 110, the track runs from x 50 to x 260.
            BezierCurve track = Add<BezierCurve>(Obj("Track", sand.transform), "points", new[] {
                new BezierPoint { position = new Vector3(-60f, 0f, 0f) }, new BezierPoint { position = new Vector3(150f, 0f, 0f) } });
            // The cloud starts at the track's first point, 100 m below the track.
            GameObject cloud = Obj("Cloud", sand.transform, -60f, -100f);
            var sandstorm = Add<WeatherSandstorm>(sand, "speed", 60f, "cloud", cloud, "track", track,
                "damageFront", new[] { WeatherDamage(VehicleModuleReference.Sail, 0.02f) }, "damageBack", new[] { WeatherDamage(VehicleModuleReference.Cabine, 0.01f) });
            // The start trigger spans 110..112.
            OnVehicle(WeatherBox(sand.transform, "Start", 0f, 2f, vehicleMask), sandstorm.Trigger);
            OnVehicle(WeatherBox(cloud.transform, "Front", 0f, 10f, vehicleMask), () => sandstorm.OnTriggerFrontEnter(true), () => sandstorm.OnTriggerFrontEnter(false));
            // Relative to the cloud, the front trigger covers 0..10 ahead and the back trigger
            // -20..0 behind, so the two do not overlap.
            OnVehicle(WeatherBox(cloud.transform, "Back", -20f, 20f, vehicleMask), () => sandstorm.OnTriggerBackEnter(true), () => sandstorm.OnTriggerBackEnter(false));

            // the music cues (the scene's sound control): the storm's entrance starts the thunderstorm, its bolt strikes, the hail
            // raises it and fades it at its end; the sandstorm builds the ash storm up, its cloud's front brings the climax, its end the die
            var music = Add<SoundControl>(Obj("SoundControl", root.transform));
            // onLoad fires when the storm's trigger loads the weather.
            On(storm, "onLoad", music.MusicLightningStrikeA);
            On(lightning, "onLightningHit", music.MusicLightningStrikeC);
            On(hail, "onEnterHail", music.MusicLightningStrikeB);
            On(hail, "onExitHail", music.MusicEndThunderstorm);
            // The sandstorm's events live in a nested object, so its fields are reached through
            // it.
            object events = Get(sandstorm, "events");
            On(events, "onTrigger", music.MusicAshestormBuildUp);
            On(events, "onFront", music.MusicAshestormSetClimax);
            On(events, "onReachedEnd", music.MusicAshestormDie);
        }

        /// <summary>
        /// Builds one zone: a 2 m trigger that loads its weather, plus light, wind, rain and
        /// background properties.
        /// </summary>
        static Weather WeatherZone(GameObject root, string name, float x, int vehicleMask, float wind, float noise, float sun,
            WeatherDayBrightness day, Color sky, float fog)
        {
            GameObject go = Obj(name, root.transform, x, 0);
            Weather weather = Add<Weather>(go);
            OnVehicle(WeatherBox(go.transform, "Trigger", 0f, 2f, vehicleMask), weather.Load);
            // a 3 s transition sampled per physics step, then (storm) noise around the target every 2 s
            object[] transition = { "transitionTimeMin", 3f, "transitionSampling", TransitionFrequency.FixedUpdate };
            // Colors are scaled from sky, alpha included. Storm sky (0.3,0.3,0.4,1) gives equator
            // (0.24,0.24,0.32,0.8) and ground (0.15,0.15,0.2,0.5). Day light is tilted 50 degrees,
            // other light 10.
            Set(weather, "properties", new WeatherProperty[]
            {
                Set(Add<WeatherPropertyLight>(Obj("Light", go.transform), "mainLightItensity", sun, "dayBrightness", day,
                    "lightRotation", new Vector3(day == WeatherDayBrightness.Day ? 50f : 10f, -30f, 0f),
                    "skyColor", sky, "equatorColor", sky * 0.8f, "groundColor", sky * 0.5f, "fogColor", sky * 0.7f, "fogDensity", fog), transition),
                Set(Add<WeatherPropertyWind>(Obj("Wind", go.transform), "forceMin", wind, "noise", noise, "noiseSampling", TransitionFrequency.FixedUpdate,
                    "noiseTime", 1f, "loopFrequency", noise > 0f ? LoopFrequency.Seconds : LoopFrequency.None, "waitForSeconds", 2f), transition),
                // rain sets no transition config: sampled per physics step its (null) transition is skipped
                Add<WeatherPropertyRain>(Obj("Rain", go.transform), "transitionSampling", TransitionFrequency.FixedUpdate),
                Set(Add<WeatherPropertyBackground>(Obj("Background", go.transform), "sprite", WeatherSprite(name), "color", sky), transition),
            });
            return weather;
        }

        /// <summary>A trigger box on the weather layer starting at local x, width wide, reaching the vehicle only.</summary>
        static GameObject WeatherBox(Transform parent, string name, float x, float width, int vehicleMask)
        {
            // Centered at x + width/2, so the box starts at x. Example: x 45, width 2 gives
            // 45..47. The 40 m height around y 5 covers -15..25.
            GameObject go = Obj(name, parent, x + width / 2f, 5f, 13);
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(width, 40f, 40f);
            Add<TriggerProxy>(go, "layers", vehicleMask);
            return go;
        }

        /// <summary>
        /// The pivot Vector2.zero puts the sprite's origin at its bottom-left corner.
        /// </summary>
        static Sprite WeatherSprite(string name) => UnityEngine.Sprite.Create(new Texture2D(4, 4) { name = name }, new Rect(0, 0, 4, 4), Vector2.zero);

        static VehicleModuleDamage WeatherDamage(VehicleModuleReference module, float amount) => new VehicleModuleDamage
        {
            module = module, damageAmount = amount, damageMode = VehicleModuleDamage.DamgeMode.ReduceHealth
        };
    }
}
