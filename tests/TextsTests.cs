/*
 * Checks localized texts, the sound manager and FMOD events, either through the running game or
 * through single components added to new game objects. Most tests start the game, sometimes with a
 * temporary data folder holding a settings.cfg. They then run frames with Game.RunUntil or
 * Game.Input until a condition holds, and inspect UI Text contents, saved settings, FMOD buses,
 * playing events and event parameters. Private fields, such as an event's FMOD instance, are read
 * through SceneKit.Get. The CSV test and the event-source test reset the engine loop and build
 * their components directly instead of starting the game.
 */
using System.IO;
using Alvitec.FarLoneSails;
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace FarLoneSails.Tests
{
    public class TextsTests
    {
        /// <summary>
        /// Finds the prompt by name on every call and gives null while it is not in the scene, so
        /// the waits below can poll it before the intro shows.
        /// </summary>
        static Text PressAnyKey() => GameObject.Find("TextPressAnyKey")?.GetComponent<Text>();

        [Fact]
        public void TheIntroTextFollowsSteamsLanguageAndTheChosenOne()
        {
            Game.Start();
            // Set after Game.Start, so the wait below shows that the prompt follows the Steam
            // language that is current when the intro text appears.
            Steamworks.SteamApps.CurrentGameLanguage = "french";
            Assert.True(Game.RunUntil(() => PressAnyKey()?.text == "APPUYEZ SUR UNE TOUCHE"));

            // Choosing a language directly must change the prompt already shown and also store the
            // choice in the general config.
            API.LocalizationManager.SetLanguage(SystemLanguage.German);

            Assert.Equal("BELIEBIGE TASTE DRÜCKEN", PressAnyKey().text);
            Assert.Equal(SystemLanguage.German, API.Settings.GetGeneralConfig().GetLanguage());
        }

        [Fact]
        public void OffSteamTheSavedLanguageShowsAndTheSettingsRowSwitchesIt()
        {
            string data = Game.TempPath("lang");
            Directory.CreateDirectory(data);
            // Holds only the saved language, so everything else comes from defaults.
            File.WriteAllLines(Path.Combine(data, "settings.cfg"), new[] { "language=German" });
            Game.Start(data);
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) =>
            {
                // When scene 1 loads, the logic's private platform is forced to Standalone, so the
                // run counts as off Steam and the saved German from settings.cfg is expected
                // instead of a Steam language.
                if (scene.buildIndex == 1) Host.SceneKit.Set(API.Logic, "platform", Platform.Standalone);
            };
            Assert.True(Game.RunUntil(() => PressAnyKey()?.text == "BELIEBIGE TASTE DRÜCKEN" && API.Vehicle != null));
            // Opens the pause menu, waits two frames, moves down and submits to enter a submenu;
            // the loop then steps down at most ten times until the menu status names the language
            // row.
            Game.Input("pause", "none 2", "down", "submit", "none");
            for (int i = 0; i < 10 && !Host.Scenes.MenuStatus().Contains("[Language:"); i++) Game.Input("down");

            // Pressing right on that row switches the language, here to French, which must update
            // both the prompt and the row's own label.
            Game.Input("right", "none");

            Assert.Equal("APPUYEZ SUR UNE TOUCHE", PressAnyKey().text);
            Assert.Equal("LANGUE", GameObject.Find("Language").transform.Find("Label").GetComponent<Text>().text);
        }

        [Fact]
        public void LangCsvColumnsGoByLanguageNumberRowsByIdAndEmptyFieldsShowNoTOnlyWithoutShowEmpty()
        {
            string dir = Game.TempPath("lang");
            Directory.CreateDirectory(dir);
            // The first row gives each column's language number, which must match the
            // SystemLanguage value asked for, and the second row the headers. Row 1 has an empty
            // German field, and row 2 has quoted fields holding a comma and doubled quotes.
            File.WriteAllLines(Path.Combine(dir, "lang.csv"), new[] { "-1,-1,15,10", "id,key,German,English", "0,a,Ja,Yes", "1,b,,No", "2,c,\"Ja, \"\"gut\"\"\",\"Yes, fine\"" });
            EngineLoop.Reset();
            // Pointed at the temp folder before the component is added, and cleared in finally so
            // that later tests do not read this file.
            Application.streamingAssetsPath = dir;
            try
            {
                var lang = new GameObject("L").AddComponent<LocalizationManager>();

                // Texts come back upper-cased.
                Assert.Equal("YES", lang.GetField(0, SystemLanguage.English));
                Assert.Equal("JA", lang.GetField(0, SystemLanguage.German));
                Assert.Equal("NO", lang.GetField(1, SystemLanguage.English, false));
                // An empty field gives an empty string when the third argument is true; with
                // false, and for French, which has no column, the marker NO-T! comes back.
                Assert.Equal("", lang.GetField(1, SystemLanguage.German, true));
                Assert.Equal("NO-T!", lang.GetField(1, SystemLanguage.German, false));
                Assert.Equal("NO-T!", lang.GetField(0, SystemLanguage.French));
                Assert.Equal("JA, \"GUT\"", lang.GetField(2, SystemLanguage.German));   // a quoted text keeps its commas and doubled quotes
                Assert.Equal("YES, FINE", lang.GetField(2, SystemLanguage.English));
            }
            finally
            {
                Application.streamingAssetsPath = null;
            }
        }

        [Fact]
        public void SoundManagerAppliesSavedVolumeAndMusicAndPausesMusicAndEffectsWithThePauseScreen()
        {
            string data = Game.TempPath("sound");
            Directory.CreateDirectory(data);
            // A master volume of 0.5 and music off, which the sound manager must apply once it
            // exists.
            File.WriteAllLines(Path.Combine(data, "settings.cfg"), new[] { "volume=0.5", "musicOn=False" });
            Game.Start(data);
            FMOD.Studio.Bus master = RuntimeManager.GetBus("bus:/"), music = RuntimeManager.GetBus("bus:/Music");
            FMOD.Studio.Bus fx = RuntimeManager.GetBus("bus:/Fx");
            Assert.True(Game.RunUntil(() => API.SoundManager != null && API.SoundManager.IsMusicMuted()));
            Assert.Equal(0.5f, API.SoundManager.GetMasterVolume());

            // Fades the master volume to 0 with the argument 0.5, then runs 60 frames with no stop
            // condition; the volume must be below 0.05 by then.
            API.SoundManager.StartCoroutine(API.SoundManager.FadeMasterVolume(0f, 0.5f));
            Game.RunUntil(() => false, 60);
            Assert.True(API.SoundManager.GetMasterVolume() < 0.05f);
            API.SoundManager.SetMasterVolume(0.8f);
            Assert.Equal(0.8f, API.SoundManager.GetMasterVolume());

            // Pausing must pause the music and effects buses but not the master bus; pausing again
            // after one idle frame must resume both.
            Game.Input("pause");
            music.getPaused(out bool musicPaused);
            fx.getPaused(out bool fxPaused);
            master.getPaused(out bool masterPaused);
            Assert.True(musicPaused && fxPaused && !masterPaused);
            Game.Input("none", "pause");
            music.getPaused(out musicPaused);
            fx.getPaused(out fxPaused);
            Assert.False(musicPaused || fxPaused);
        }

        [Fact]
        public void TheEngineLeverStartsTheMotorSoundAndTheSteamPushItsBoost()
        {
            Game.Start();
            Assert.True(Game.RunUntil(() => API.Vehicle != null && API.Vehicle.IsReady()));
            // Holding right for 300 frames brings the character to the engine lever and starts the
            // motor, so its main event must be playing.
            Game.Input("right 300");
            Assert.Contains("event:/Vehicle/MotorMain", FMOD.Studio.StandInTable.PlayingEvents());

            // Releasing steam must start the boost event and set SteamBoost on the motor's main
            // event to 1, and back to 0 once the boost is over.
            API.Vehicle.modules.motor.GetSteam().ReleaseSteam();

            Assert.Contains("event:/Vehicle/MotorSteamBoost", FMOD.Studio.StandInTable.PlayingEvents());
            Assert.Equal(1f, Parameter("motorMain", "SteamBoost"));
            Game.RunUntil(() => false, 300); // the boost lasts 4 s
            Assert.Equal(0f, Parameter("motorMain", "SteamBoost"));
        }

        /// <summary>
        /// Reads the current value of a parameter from the private FMOD instance of the FmodEvent
        /// found on the named game object.
        /// </summary>
        static float Parameter(string cue, string name)
        {
            var e = GameObject.Find(cue).GetComponent<Alvitec.FmodEvent>();
            ((FMOD.Studio.EventInstance)Host.SceneKit.Get(e, "instance")).getParameterByName(name, out float value);
            return value;
        }

        [Fact]
        public void AnEventSourcesParameterSetWhilePlayingReachesItsEventAndStaysForTheNextPlay()
        {
            EngineLoop.Reset();
            // Creates a source on the wind ambience event, with parameter references in the given
            // order, and plays it at once.
            FmodEventSource Source(params string[] names)
            {
                var source = new GameObject("Source").AddComponent<FmodEventSource>();
                source.Event = "event:/Ambience/Wind";
                source.Params = System.Array.ConvertAll(names, n => new ParamRef { Name = n });
                source.Play();
                return source;
            }
            float Value(FmodEventSource source, string name)
            {
                ((FMOD.Studio.EventInstance)Host.SceneKit.Get(source, "instance")).getParameterByName(name, out float value);
                return value;
            }
            Source("WindForce", "Gust");
            var other = Source("Gust", "WindForce"); // the same event, its parameters listed the other way round

            // Set by name while playing, WindForce must reach the right parameter even though this
            // source lists it second, Gust must stay 0, and the value must still hold after Stop
            // and Play.
            other.SetParameter("WindForce", 0.7f);
            Assert.Equal(0.7f, Value(other, "WindForce"));
            Assert.Equal(0f, Value(other, "Gust"));
            other.Stop();
            other.Play();
            Assert.Equal(0.7f, Value(other, "WindForce"));
        }

        [Fact]
        public void SoundControlsCuesStartTheirMusicAndSetTheirParameters()
        {
            Game.Start();
            Assert.True(Game.RunUntil(() => API.Logic != null));
            // A bare SoundControl on a new object, whose cue methods are called directly.
            var control = new GameObject("Cues").AddComponent<SoundControl>();

            // Cue A starts the thunderstorm music at intensity 0.5, B raises the intensity to 1
            // without a strike, and C sets the strike parameter.
            control.MusicLightningStrikeA();
            Assert.Contains("event:/Music/Thunderstorm", FMOD.Studio.StandInTable.PlayingEvents());
            Assert.Equal(0.5f, Parameter("musicThunderstorm", "StormIntensity"));
            control.MusicLightningStrikeB();
            Assert.Equal(1f, Parameter("musicThunderstorm", "StormIntensity"));
            Assert.Equal(0f, Parameter("musicThunderstorm", "StormLightningStrike"));
            control.MusicLightningStrikeC();
            Assert.Equal(1f, Parameter("musicThunderstorm", "StormLightningStrike"));

            // The shipwreck cue must stop the GetSail music within 240 frames and leave the
            // shipwreck music playing.
            control.MusicAttachSail();
            control.MusicShipwreck();
            Assert.True(Game.RunUntil(() => !FMOD.Studio.StandInTable.PlayingEvents().Contains("event:/Music/GetSail"), 240));
            Assert.Contains("event:/Music/Shipwreck", FMOD.Studio.StandInTable.PlayingEvents());
        }
    }
}
