/*
 * Routes game-progress calls to FMOD music events and handles bus-level volume, mute and pause for
 * the whole mix. Start resolves four buses from their serialized paths, registers for pause-screen
 * changes and applies the saved volume and music setting, and every bus method relies on those
 * handles being fetched first. Each story section pairs an FmodEvent with FmodEventParameters
 * wired in the inspector. Its public methods either start the event through PlayMusic, which never
 * restarts a playing event, or push a parameter value through ChangeMusicParameter, which can also
 * start the event. Pausing works at two levels: the pause screen pauses music and effects, while
 * application pause pauses either the menu bus or the master bus.
 */
using System.Collections;
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    public sealed class SoundManager : MonoBehaviour
    {
        /// <summary>
        /// Bus handles stay unresolved until Start fills them from the path strings below, so bus
        /// calls made before Start do not reach a real bus.
        /// </summary>
        private FMOD.Studio.Bus masterBus;
        private FMOD.Studio.Bus musicBus;
        private FMOD.Studio.Bus effectsBus;
        private FMOD.Studio.Bus menuBus;
        /// <summary>
        /// These are FMOD Studio bus paths: "bus:/" is the root (master) bus, and the others must
        /// match bus paths in the FMOD Studio project.
        /// </summary>
        [SerializeField] private string masterBusName = "bus:/";
        [SerializeField] private string musicBusName = "bus:/Music";
        [SerializeField] private string effectsBusName = "bus:/Fx";
        [SerializeField] private string menuBusName = "bus:/Menu";

        /// <summary>
        /// Each numbered group below pairs one event with the parameters its methods change.
        /// Nothing in the code checks that a parameter belongs to that event, so the inspector
        /// wiring decides it.
        /// </summary>
        [Header("Music for Events")]

        //1 TheLoneHouse
        [SerializeField] private FmodEvent musicLoneHouse;
        [SerializeField] private FmodEventParameter paramLoneHouseLightOn;

        //2 FirstRide
        [SerializeField] private FmodEvent musicFirstRide;
        /// <summary>
        /// This is the one first-ride parameter that toggles: 1 starts or resumes the drive music
        /// and 0 interrupts it.
        /// </summary>
        [SerializeField] private FmodEventParameter paramOkoDrive;
        [SerializeField] private FmodEventParameter paramEndFirstRide;

        //3 GetSails
        [SerializeField] private FmodEvent musicGetSail;
        [SerializeField] private FmodEventParameter paramOpenSail;
        [SerializeField] private FmodEventParameter paramNearGulls;
        [SerializeField] private FmodEventParameter paramNearShip;

        //4 Bridge
        [SerializeField] private FmodEvent musicBridge;
        [SerializeField] private FmodEventParameter paramLiftBridge;
        [SerializeField] private FmodEventParameter paramDropBridge;
        [SerializeField] private FmodEventParameter paramExitBridge;

        //5 Shipwreck
        [SerializeField] private FmodEvent musicShipwreck;
        [SerializeField] private FmodEventParameter paramMovedPropeller;

        //6 Thunderstorm
        [SerializeField] private FmodEvent musicThunderstorm;
        /// <summary>
        /// Intensity rises in two steps, 0.5 from strike A and 1 from strike B. IsInside is the
        /// only thunderstorm parameter that is set back to 0.
        /// </summary>
        [SerializeField] private FmodEventParameter paramStormIntensity;
        [SerializeField] private FmodEventParameter paramStormLightningStrike;
        [SerializeField] private FmodEventParameter paramStormFadeOut;
        [SerializeField] private FmodEventParameter paramStormIsInside;

        //7 ReachWindmill
        [SerializeField] private FmodEvent musicWindmillDawn;
        [SerializeField] private FmodEventParameter paramLightsOn;
        [SerializeField] private FmodEventParameter paramDescending;
        [SerializeField] private FmodEventParameter paramDawn;
        [SerializeField] private FmodEventParameter paramDawnNewDay;

        //8 ExploreWindmill
        [SerializeField] private FmodEvent musicMill;
        [SerializeField] private FmodEventParameter paramMillIsOutside;
        [SerializeField] private FmodEventParameter paramMillOkoGone;

        //9 GreenIsles
        [SerializeField] private FmodEvent musicGreenIsles;
        /// <summary>
        /// Driving toggles between 1 and 0, while JumpAhead is set only by the post-loading path.
        /// </summary>
        [SerializeField] private FmodEventParameter paramGreenIslesDriving;
        [SerializeField] private FmodEventParameter paramGreenIslesJumpAhead;

        //10 Night
        [SerializeField] private FmodEvent musicNight;
        /// <summary>
        /// The night fade-out and generator-building parameters are applied only to this
        /// after-storm event. musicNight has no parameter method.
        /// </summary>
        [SerializeField] private FmodEvent musicNightAfterStorm;
        [SerializeField] private FmodEventParameter paramNightOutOfGeneratorBuilding;
        [SerializeField] private FmodEventParameter paramNightFadeOut;

        //11 Swamptown
        [SerializeField] private FmodEvent musicSwamptown;
        [SerializeField] private FmodEventParameter paramSwamptownReachedFerry;

        //12 SwamptownCable
        [SerializeField] private FmodEvent musicSwamptownCable;

        //13 Swamp and Landcruiser Wreck
        [SerializeField] private FmodEvent musicSwampAndLandcruiserWreck;
        [SerializeField] private FmodEventParameter paramFerryDrives;
        [SerializeField] private FmodEventParameter paramSunset;
        [SerializeField] private FmodEventParameter paramSunsetClimax;
        [SerializeField] private FmodEventParameter paramWreckInSight;
        [SerializeField] private FmodEventParameter paramBreackThrough;

        //14 Hailstorm
        [SerializeField] private FmodEvent musicHailstorm;
        [SerializeField] private FmodEventParameter paramHailstormCovered;
        [SerializeField] private FmodEventParameter paramHailstormFadeOut;

        //15 Refinery
        [SerializeField] private FmodEvent musicRefinery;

        //16 Snowy Mountains
        [SerializeField] private FmodEvent musicSnowyMountainsTeaser;
        [SerializeField] private FmodEvent musicSnowyMountains;
        /// <summary>
        /// This is applied only with forcePlay false, so fading out never starts the main
        /// snowy-mountains event if it is not already playing.
        /// </summary>
        [SerializeField] private FmodEventParameter paramSnowyMountainsFadeOut;

        //17 Draisine
        [SerializeField] private FmodEvent musicDraisine;
        [SerializeField] private FmodEventParameter paramDraisineJumping;
        [SerializeField] private FmodEventParameter paramDraisineBlocked;
        [SerializeField] private FmodEventParameter paramDraisineReleased;

        //18 Landcruiser
        [SerializeField] private FmodEvent musicLandCruiser;
        /// <summary>
        /// Anticipation is the only landcruiser parameter set to a caller-supplied value; the
        /// others are always set to 1.
        /// </summary>
        [SerializeField] private FmodEventParameter paramLandcruiserAnticipation;
        [SerializeField] private FmodEventParameter paramLandcruiserEnter;
        [SerializeField] private FmodEventParameter paramLandcruiserStart;
        [SerializeField] private FmodEventParameter paramLandcruiserFireOneOff;
        [SerializeField] private FmodEventParameter paramLandcruiserFireTwoOff;
        [SerializeField] private FmodEventParameter paramLandcruiserStopp;

        //19 Walk Again
        [SerializeField] private FmodEvent musicLandCruiserWalkAgainOne;
        /// <summary>
        /// These are two separate events with no parameters, and each has its own start method.
        /// </summary>
        [SerializeField] private FmodEvent musicLandCruiserWalkAgainTwo;

        //20 Ferry
        [SerializeField] private FmodEvent musicFerry;

        //21 Ashestorm
        [SerializeField] private FmodEvent musicAshestorm;
        [SerializeField] private FmodEventParameter paramAshestormBuildUp;
        [SerializeField] private FmodEventParameter paramAshestormClimax;
        [SerializeField] private FmodEventParameter paramAshestormDie;

        //22 The last ashestorm
        [SerializeField] private FmodEvent musicLastJourney;
        [SerializeField] private FmodEventParameter paramLastJourneyBegun;

        //End Credits
        [SerializeField] private FmodEvent musicCredits;

        //Sounds
        [SerializeField] private FmodEvent shipHorn;

        /// <summary>
        /// Order matters here: the bus handles must be fetched before SetMasterVolume and
        /// SetMusicMute, which act on them. Music is muted when the settings report music off,
        /// hence the negation.
        /// </summary>
        private void Start()
        {

            // The pause screen then calls OnScreenPause with its new state, pausing or resuming
            // music and effects.
            API.UIManager.GetPauseScreen().AddOnScreenPauseListener(OnScreenPause);
            musicBus = FMODUnity.RuntimeManager.GetBus(musicBusName);
            masterBus = FMODUnity.RuntimeManager.GetBus(masterBusName);
            effectsBus = FMODUnity.RuntimeManager.GetBus(effectsBusName);
            menuBus = FMODUnity.RuntimeManager.GetBus(menuBusName);
            SetMasterVolume(API.Settings.GetGeneralConfig().GetVolume());
            SetMusicMute(!API.Settings.GetGeneralConfig().GetMusicOn());

        }

        /// <summary>
        /// Unity passes true when the application pauses and false when it resumes. When the pause
        /// screen is showing, music and effects are held paused through OnScreenPause, so only the
        /// menu bus follows the app state. Otherwise the whole master bus does. Resuming with the
        /// pause screen open therefore leaves music and effects paused.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            if (API.UIManager != null && API.UIManager.GetPauseScreen().IsPaused())
            {
                menuBus.setPaused(pauseStatus);
            }
            else
            {
                masterBus.setPaused(pauseStatus);
            }
        }

        /// <summary>
        /// The master and menu buses are not paused here, only music and effects.
        /// </summary>
        private void OnScreenPause(bool state)
        {
            musicBus.setPaused(state);
            effectsBus.setPaused(state);
        }

        /// <summary>
        /// The value goes to FMOD without clamping. It comes from the saved settings in Start and
        /// from FadeMasterVolume.
        /// </summary>
        public void SetMasterVolume(float vol)
        {
            masterBus.setVolume(vol);
        }

        /// <summary>
        /// This returns the volume set on the bus, not the final volume FMOD reports alongside it.
        /// FadeMasterVolume therefore starts from the level last set.
        /// </summary>
        public float GetMasterVolume()
        {
            float vol;
            float finalVol;
            masterBus.getVolume(out vol, out finalVol);

            return vol;
        }

        /// <summary>
        /// Muting is separate from volume, so the set volume is kept and applies again once the bus
        /// is unmuted.
        /// </summary>
        public void MuteMasterBus(bool state)
        {
            masterBus.setMute(state);
        }

        /// <summary>
        /// This skips events that are already playing, so repeated story triggers do not restart
        /// the music from its beginning.
        /// </summary>
        private void PlayMusic(FmodEvent musicEvent)
        {
            if (!musicEvent.IsPlaying())
            {
                musicEvent.Play(0f);
            }
        }

        /// <summary>
        /// Start also calls this, passing the inverted music-on setting.
        /// </summary>
        public void SetMusicMute(bool state)
        {
            musicBus.setMute(state);
        }

        public bool IsMusicMuted()
        {
            bool isMuted;
            musicBus.getMute(out isMuted);
            return isMuted;
        }

        /// <summary>
        /// This coroutine must be run with StartCoroutine. Each frame it advances t by
        /// Time.deltaTime / time and lerps from the current master volume to the target. Example:
        /// time 2 at 50 fps adds 0.01 per frame, so the fade takes about 100 frames. It uses scaled
        /// deltaTime, so the fade does not advance while Time.timeScale is 0.
        /// </summary>
        public IEnumerator FadeMasterVolume(float to, float time)
        {
            var startVol = GetMasterVolume();
            var t = 0f;
            while (t < 1f)
            {
                // On the first frame t is 0, so the start volume is applied unchanged.
                SetMasterVolume(Mathf.Lerp(startVol, to, t));
                yield return null;
                t += Time.deltaTime / time;
            }
            // The last lerp in the loop used a t below 1, so this call lands exactly on the
            // target. With time 0 the division yields infinity, and the loop ends after one frame
            // and jumps straight here.
            SetMasterVolume(to);
        }

        /// <summary>
        /// This sets the parameter first. It then starts the event only if the event is not playing
        /// and forcePlay is true. Callers pass false where a change must not start music, for
        /// example when interrupting or resuming a drive.
        /// </summary>
        private void ChangeMusicParameter(FmodEvent musicEvent, FmodEventParameter parameter, float value, bool forcePlay = true)
        {
            // The parameter is applied even when forcePlay is false and the event stays stopped.
            parameter.SetAndUpdateParameter(value);

            if (!musicEvent.IsPlaying() && forcePlay)
            {
                musicEvent.Play(0f);
                if (Application.isEditor)
                {
                    Debug.Log("Event " + musicEvent.name + " had to be started because it was not playing on parameter change");
                }
            }
        }

        // TheLoneHouse
        public void MusicIntro()
        {
            // The intro only starts the lone-house event. MusicLoneHouse later sets its light
            // parameter and would start the event itself if the intro had not.
            PlayMusic(musicLoneHouse);
        }
        public void MusicLoneHouse()
        {
            ChangeMusicParameter(musicLoneHouse, paramLoneHouseLightOn, 1f);
        }

        // FirstRide
        public void MusicStartJourney()
        {
            ChangeMusicParameter(musicFirstRide, paramOkoDrive, 1f);
        }
        public void MusicInterruptJourney()
        {
            // forcePlay is false here and in the next method, so interrupting or resuming never
            // starts the first-ride music. Only MusicStartJourney and MusicEndFirstRide can start
            // it.
            ChangeMusicParameter(musicFirstRide, paramOkoDrive, 0f, false);
        }
        public void MusicContiniueJourney()
        {
            ChangeMusicParameter(musicFirstRide, paramOkoDrive, 1f, false);
        }
        public void MusicEndFirstRide()
        {
            ChangeMusicParameter(musicFirstRide, paramEndFirstRide, 1f);
        }

        // GetSails
        public void MusicAttachSail()
        {
            PlayMusic(musicGetSail);
        }
        public void MusicOpenSail()
        {
            // Opening the sail only changes the parameter and never starts the get-sail event,
            // unlike the gull and ship triggers below.
            ChangeMusicParameter(musicGetSail, paramOpenSail, 1f, false);
        }
        public void MusicNearGulls()
        {
            ChangeMusicParameter(musicGetSail, paramNearGulls, 1f);
        }
        public void MusicNearShip()
        {
            ChangeMusicParameter(musicGetSail, paramNearShip, 1f);
        }

        // ShipWreck
        public void MusicShipwreck()
        {
            //Fade out old Event
            if (musicGetSail.IsPlaying())
            {
                // The get-sail event is stopped before the shipwreck event starts, so the two do
                // not overlap. If it already ended, nothing is stopped.
                musicGetSail.Stop(3f);
            }
            //Play New Event
            PlayMusic(musicShipwreck);
        }
        public void MusicShipwreckHitPropeller()
        {
            ChangeMusicParameter(musicShipwreck, paramMovedPropeller, 1f);
        }

        // The Bridge
        public void MusicLiftBridge()
        {
            // The bridge event has no PlayMusic method, so whichever of these three bridge calls
            // comes first is what starts it.
            ChangeMusicParameter(musicBridge, paramLiftBridge, 1f);
        }
        public void MusicDropBridge()
        {
            ChangeMusicParameter(musicBridge, paramDropBridge, 1f);
        }
        public void MusicExitBridge()
        {
            ChangeMusicParameter(musicBridge, paramExitBridge, 1f);
        }

        // Thunderstorm
        public void MusicThunderstormLightningStrikeA()
        {
            // Thunderstorm music is likewise started only through these parameter calls.
            ChangeMusicParameter(musicThunderstorm, paramStormIntensity, 0.5f);
        }
        public void MusicThunderstormLightningStrikeB()
        {
            ChangeMusicParameter(musicThunderstorm, paramStormIntensity, 1f);
        }
        public void MusicThunderstormLightningStrikeC()
        {
            ChangeMusicParameter(musicThunderstorm, paramStormLightningStrike, 1f);
        }
        public void MusicThunderstormFadeOut()
        {
            ChangeMusicParameter(musicThunderstorm, paramStormFadeOut, 1f);
        }
        public void MusicThunderstormSetInside(bool isInside)
        {
            // This maps the flag to 1 inside and 0 outside without starting the event.
            ChangeMusicParameter(musicThunderstorm, paramStormIsInside, isInside ? 1f : 0f, false);
        }

        // Reach Windmill
        public void MusicReachWindmill()
        {
            PlayMusic(musicWindmillDawn);
        }
        public void MusicWindmillLightsOn()
        {
            ChangeMusicParameter(musicWindmillDawn, paramLightsOn, 1f);
        }
        public void MusicWindmillDescend()
        {
            ChangeMusicParameter(musicWindmillDawn, paramDescending, 1f);
        }
        public void MusicWindmillDawn()
        {
            ChangeMusicParameter(musicWindmillDawn, paramDawn, 1f);
        }
        public void MusicWindmillDawnNewDay()
        {
            ChangeMusicParameter(musicWindmillDawn, paramDawnNewDay, 1f);
        }

        // Windmill
        public void MusicMill()
        {
            PlayMusic(musicMill);
        }
        public void MusicMillTension()
        {
            // Tension sets the OkoGone parameter and climax sets IsOutside. Both start the mill
            // event if it is not playing.
            ChangeMusicParameter(musicMill, paramMillOkoGone, 1f);
        }
        public void MusicMillClimax()
        {
            ChangeMusicParameter(musicMill, paramMillIsOutside, 1f);
        }

        // GreenIsles
        public void MusicGreenIsles()
        {
            PlayMusic(musicGreenIsles);
        }
        public void MusicGreenIslesInterrupt()
        {
            // Interrupt and continue only toggle the driving parameter and leave a stopped event
            // stopped.
            ChangeMusicParameter(musicGreenIsles, paramGreenIslesDriving, 0f, false);
        }
        public void MusicGreenIslesContinue()
        {
            ChangeMusicParameter(musicGreenIsles, paramGreenIslesDriving, 1f, false);
        }

        /// <summary>
        /// places the playhead at the second jump ahead spot and resumes after loading into the scene
        /// </summary>
        public void MusicGreenIslesPostLoading()
        {
            // Both parameters are set without starting the event. PlayMusic then starts the event
            // if it is not already playing.
            ChangeMusicParameter(musicGreenIsles, paramGreenIslesJumpAhead, 1f, false);
            ChangeMusicParameter(musicGreenIsles, paramGreenIslesDriving, 0f, false);
            PlayMusic(musicGreenIsles);
        }

        // Swamptown
        public void MusicSwamptown()
        {
            PlayMusic(musicSwamptown);
        }

        // SwamptownCable
        public void MusicSwamptownCable()
        {
            PlayMusic(musicSwamptownCable);
        }

        // Fade Music out after reaching Ferry
        public void MusicSwamptownFadeOut()
        {
            // forcePlay is true here, so this fade-out call would start a stopped swamptown event.
            ChangeMusicParameter(musicSwamptown, paramSwamptownReachedFerry, 1f);
        }

        // Swamp 
        public void MusicSwamp()
        {
            PlayMusic(musicSwampAndLandcruiserWreck);
        }
        public void MusicFerrySail()
        {
            ChangeMusicParameter(musicSwampAndLandcruiserWreck, paramFerryDrives, 1f);
        }
        public void MusicSwampSunset()
        {
            ChangeMusicParameter(musicSwampAndLandcruiserWreck, paramSunset, 1f);
        }

        // Wreck in sight
        public void MusicLandCruiserWreckClimax()
        {
            // This sets the wreck-in-sight parameter. The sunset-climax parameter is set by
            // MusicLandCruiserWreck below.
            ChangeMusicParameter(musicSwampAndLandcruiserWreck, paramWreckInSight, 1f);
        }
        public void MusicLandCruiserWreck()
        {
            ChangeMusicParameter(musicSwampAndLandcruiserWreck, paramSunsetClimax, 1f);
        }
        public void MusicLandcruiserWreckBarricade()
        {
            // The barricade breakthrough only updates the parameter and never starts the event.
            ChangeMusicParameter(musicSwampAndLandcruiserWreck, paramBreackThrough, 1f, false);
        }

        // Hailstorm
        public void MusicHailstorm()
        {
            PlayMusic(musicHailstorm);
        }
        public void MusicHailstormIsCovered(bool covered)
        {
            // The value is inverted: covered sends 0 and uncovered sends 1.
            ChangeMusicParameter(musicHailstorm, paramHailstormCovered, covered ? 0f : 1f);
        }
        public void MusicHailstormFadeOut()
        {
            // The fade-out only updates the parameter, so it cannot start a stopped hailstorm
            // event.
            ChangeMusicParameter(musicHailstorm, paramHailstormFadeOut, 1f, false);
        }

        // Refinery
        public void MusicRefinery()
        {
            PlayMusic(musicRefinery);
        }

        // Snowy Mountains
        public void MusicSnowyMountainsTeaser()
        {
            PlayMusic(musicSnowyMountainsTeaser);
        }
        public void MusicSnowyMountains()
        {
            PlayMusic(musicSnowyMountains);
        }
        public void MusicSnowyMountainsFadeOut()
        {
            ChangeMusicParameter(musicSnowyMountains, paramSnowyMountainsFadeOut, 1f, false);
        }

        // Draisine
        public void MusicDraisine()
        {
            PlayMusic(musicDraisine);
        }
        public void MusicDraisineJumping()
        {
            ChangeMusicParameter(musicDraisine, paramDraisineJumping, 1f);
        }
        public void MusicDraisineBlocked()
        {
            ChangeMusicParameter(musicDraisine, paramDraisineBlocked, 1f);
        }
        public void MusicDraisineReleased()
        {
            ChangeMusicParameter(musicDraisine, paramDraisineReleased, 1f);
        }

        // Landcruiser
        public void MusicLandcruiser()
        {
            PlayMusic(musicLandCruiser);
        }
        public void MusicLandcruiserSetAnticipation(float anticipation)
        {
            // The caller's value is passed through with no clamping here.
            ChangeMusicParameter(musicLandCruiser, paramLandcruiserAnticipation, anticipation);
        }

        public void MusicLandcruiserEnter()
        {
            ChangeMusicParameter(musicLandCruiser, paramLandcruiserEnter, 1f);
        }
        public void MusicLandcruiserStart()
        {
            ChangeMusicParameter(musicLandCruiser, paramLandcruiserStart, 1f);
        }
        public void MusicLandcruiserFireOneOff()
        {
            ChangeMusicParameter(musicLandCruiser, paramLandcruiserFireOneOff, 1f);
        }
        public void MusicLandcruiserFireTwoOff()
        {
            ChangeMusicParameter(musicLandCruiser, paramLandcruiserFireTwoOff, 1f);
        }
        public void MusicLandcruiserStop()
        {
            ChangeMusicParameter(musicLandCruiser, paramLandcruiserStopp, 1f);
        }

        // Walk Again
        public void MusicLandcruiserWalkingAgain()
        {
            PlayMusic(musicLandCruiserWalkAgainOne);
        }
        public void MusicLandcruiserWalkingAgainTwo()
        {
            PlayMusic(musicLandCruiserWalkAgainTwo);
        }

        // Ferry
        public void MusicFerry()
        {
            PlayMusic(musicFerry);
        }

        // Ashestorm
        public void MusicAshestorm()
        {
            PlayMusic(musicAshestorm);
        }
        public void MusicAsheStormBuildUp()
        {
            ChangeMusicParameter(musicAshestorm, paramAshestormBuildUp, 1f);
        }
        public void MusicAsheStormSetClimax()
        {
            ChangeMusicParameter(musicAshestorm, paramAshestormClimax, 1f);
        }
        public void MusicAsheStormDie()
        {
            ChangeMusicParameter(musicAshestorm, paramAshestormDie, 1f);
        }

        // The last ashestorm
        public void MusicLastJourney()
        {
            PlayMusic(musicLastJourney);
        }
        public void MusicLastJourneyBegun()
        {
            ChangeMusicParameter(musicLastJourney, paramLastJourneyBegun, 1f);
        }

        // End Credits
        public void MusicCredits()
        {
            PlayMusic(musicCredits);
        }

        // Night
        public void MusicNight()
        {
            PlayMusic(musicNight);
        }

        public void MusicNightAfterStorm()
        {
            PlayMusic(musicNightAfterStorm);
        }

        public void MusicNightAfterStormFadeOut()
        {
            // forcePlay is true, so this fade-out would start the after-storm event if it were
            // stopped.
            ChangeMusicParameter(musicNightAfterStorm, paramNightFadeOut, 1f);
        }

        public void MusicNightAfterStormOutOfGeneratorBuildingt()
        {
            ChangeMusicParameter(musicNightAfterStorm, paramNightOutOfGeneratorBuilding, 1f);
        }

        //Ship Sounds
        public void ShipHorn()
        {
            // The horn goes through PlayMusic, so it does not retrigger while a previous horn is
            // still playing.
            PlayMusic(shipHorn);
        }
    }
}
