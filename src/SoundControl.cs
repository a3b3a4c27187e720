/*
 * Exposes API.SoundManager music and ship-horn calls as public methods on a component. Each method
 * makes one call, with no state or checks of its own. Methods are grouped in regions by game
 * section. Several wrapper names differ from the method they call, so trace a cue by the called
 * name. Two regions share the LandCruiser label.
 */
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// Has no fields and reaches SoundManager through API, so it needs no setup on the GameObject
    /// it sits on.
    /// </summary>
    [AddComponentMenu("FarLoneSails/Control/Sound Control")]
    public class SoundControl : MonoBehaviour
    {
        #region Intro

        /// <summary>
        /// Parameterless public void methods like these fit Unity inspector event lists and
        /// animation events. Those store the method by name, so renaming a wrapper leaves such
        /// references without a target.
        /// </summary>
        public void MusicIntro()
        {
            API.SoundManager.MusicIntro();
        }

        #endregion

        #region Lone House

        public void MusicLoneHouse()
        {
            API.SoundManager.MusicLoneHouse();
        }

        #endregion

        #region First Ride

        /// <summary>
        /// Calls MusicStartJourney. The next two also call Journey-named methods, while
        /// MusicEndFirstRide keeps the FirstRide name.
        /// </summary>
        public void MusicFirstRide()
        {
            API.SoundManager.MusicStartJourney();
        }

        public void MusicInterruptFirstRide()
        {
            API.SoundManager.MusicInterruptJourney();
        }

        /// <summary>
        /// Keep this name as spelled, since inspector events refer to it by that name.
        /// </summary>
        public void MusicContiniueFirstRide()
        {
            API.SoundManager.MusicContiniueJourney();
        }

        public void MusicEndFirstRide()
        {
            API.SoundManager.MusicEndFirstRide();
        }

        #endregion

        #region Attach Sail (Boat)

        public void MusicAttachSail()
        {
            API.SoundManager.MusicAttachSail();
        }

        /// <summary>
        /// The wrapper says Sails, but the called method is the singular MusicOpenSail.
        /// </summary>
        public void MusicOpenSails()
        {
            API.SoundManager.MusicOpenSail();
        }
        #endregion

        #region Bridge

        public void MusicLiftBridge()
        {
            API.SoundManager.MusicLiftBridge();
        }

        public void MusicExitBridge()
        {
            API.SoundManager.MusicExitBridge();
        }

        public void MusicDropBridge()
        {
            API.SoundManager.MusicDropBridge();
        }


        #endregion

        #region Shipwreck

        public void MusicShipwreck()
        {
            API.SoundManager.MusicShipwreck();
        }

        public void MusicShipwreckHitPropeller()
        {
            API.SoundManager.MusicShipwreckHitPropeller();
        }

        #endregion

        #region Thunderstorm

        /// <summary>
        /// The three strike wrappers map A, B and C one-to-one onto the Thunderstorm-prefixed
        /// methods.
        /// </summary>
        public void MusicLightningStrikeA()
        {
            API.SoundManager.MusicThunderstormLightningStrikeA();
        }

        public void MusicLightningStrikeB()
        {
            API.SoundManager.MusicThunderstormLightningStrikeB();
        }

        public void MusicLightningStrikeC()
        {
            API.SoundManager.MusicThunderstormLightningStrikeC();
        }

        /// <summary>
        /// Passes the flag through unchanged; an inspector event can supply a fixed true or false.
        /// </summary>
        public void MusicThunderstormSetInside(bool isInside)
        {
            API.SoundManager.MusicThunderstormSetInside(isInside);
        }

        /// <summary>
        /// Ending the thunderstorm maps to MusicThunderstormFadeOut.
        /// </summary>
        public void MusicEndThunderstorm()
        {
            API.SoundManager.MusicThunderstormFadeOut();
        }

        #endregion

        #region Windmill Island

        /// <summary>
        /// Calls MusicReachWindmill; the next two map onto MusicWindmillLightsOn and
        /// MusicWindmillDescend.
        /// </summary>
        public void MusicWindmill()
        {
            API.SoundManager.MusicReachWindmill();
        }

        public void MusicWindmillSetLightsOn()
        {
            API.SoundManager.MusicWindmillLightsOn();
        }

        public void MusicWindmillSetDescend()
        {
            API.SoundManager.MusicWindmillDescend();
        }


        /// <summary>
        /// Calls MusicWindmillDawn, although its own name drops the Windmill part.
        /// </summary>
        public void MusicSetDawn()
        {
            API.SoundManager.MusicWindmillDawn();
        }

        #endregion

        #region  Mill

        public void MusicMill()
        {
            API.SoundManager.MusicMill();
        }

        public void MusicMillTension()
        {
            API.SoundManager.MusicMillTension();
        }

        public void MusicMillClimax()
        {
            API.SoundManager.MusicMillClimax();
        }

        #endregion

        #region Green Isles

        public void MusicGreenIsles()
        {
            API.SoundManager.MusicGreenIsles();
        }

        #endregion

        #region Swamp

        public void MusicSwamp()
        {
            API.SoundManager.MusicSwamp();
        }

        /// <summary>
        /// The Swamptown cues sit in the Swamp region beside the ferry and sunset cues.
        /// </summary>
        public void MusicSwamptownCable()
        {
            API.SoundManager.MusicSwamptownCable();
        }

        public void MusicSwamptownFadeOut()
        {
            API.SoundManager.MusicSwamptownFadeOut();
        }

        public void MusicFerrySail()
        {
            API.SoundManager.MusicFerrySail();
        }

        public void MusicSwampSunset()
        {
            API.SoundManager.MusicSwampSunset();
        }

        #endregion

        #region LandCruiser

        /// <summary>
        /// Casing differs: the wrapper is MusicLandcruiserWreck and the called method is
        /// MusicLandCruiserWreck.
        /// </summary>
        public void MusicLandcruiserWreck()
        {
            API.SoundManager.MusicLandCruiserWreck();
        }

        public void MusicLandcruiserWreckBarricade()
        {
            API.SoundManager.MusicLandcruiserWreckBarricade();
        }

        #endregion

        #region Hailstorm

        public void MusicHailstorm()
        {
            API.SoundManager.MusicHailstorm();
        }

        /// <summary>
        /// The covered flag is passed through as given.
        /// </summary>
        public void MusicHailstormIsCovered(bool covered)
        {
            API.SoundManager.MusicHailstormIsCovered(covered);
        }

        public void MusicHailstormFadeOut()
        {
            API.SoundManager.MusicHailstormFadeOut();
        }

        #endregion

        #region Refinery

        public void MusicRefinery()
        {
            API.SoundManager.MusicRefinery();
        }

        #endregion

        #region TrainTunnel

        /// <summary>
        /// The TrainTunnel region holds the snowy-mountain and draisine cues; region labels do not
        /// follow method names.
        /// </summary>
        public void MusicSnowyMountains()
        {
            API.SoundManager.MusicSnowyMountains();
        }

        public void MusicDraisine()
        {
            API.SoundManager.MusicDraisine();
        }

        public void MusicDraisineJumping()
        {
            API.SoundManager.MusicDraisineJumping();
        }

        public void MusicDraisineBlocked()
        {
            API.SoundManager.MusicDraisineBlocked();
        }

        public void MusicDraisineReleased()
        {
            API.SoundManager.MusicDraisineReleased();
        }

        #endregion

        #region LandCruiser

        /// <summary>
        /// Second region labelled LandCruiser. These wrappers use LandCruiser casing, while the
        /// called methods use Landcruiser.
        /// </summary>
        public void MusicLandCruiserEnter()
        {
            API.SoundManager.MusicLandcruiserEnter();
        }

        /// <summary>
        /// Walk maps to MusicLandcruiserStart, and the WalkAgain pair map to the WalkingAgain
        /// methods.
        /// </summary>
        public void MusicLandCruiserWalk()
        {
            API.SoundManager.MusicLandcruiserStart();
        }

        public void MusicLandCruiserStop()
        {
            API.SoundManager.MusicLandcruiserStop();
        }

        public void MusicLandCruiserWalkAgain()
        {
            API.SoundManager.MusicLandcruiserWalkingAgain();
        }
        public void MusicLandCruiserWalkAgainTwo()
        {
            API.SoundManager.MusicLandcruiserWalkingAgainTwo();
        }
        /// <summary>
        /// The two fire-off wrappers map to the One and Two variants respectively.
        /// </summary>
        public void MusicLandCruiserFireOneOff()
        {
            API.SoundManager.MusicLandcruiserFireOneOff();
        }
        public void MusicLandCruiserFireTwoOff()
        {
            API.SoundManager.MusicLandcruiserFireTwoOff();
        }

        #endregion

        #region Ferry

        public void MusicFerry()
        {
            API.SoundManager.MusicFerry();
        }

        #endregion

        #region Ash storm

        /// <summary>
        /// The base cue calls MusicAshestorm, while build-up, climax and die use the AsheStorm
        /// casing.
        /// </summary>
        public void MusicAshestorm()
        {
            API.SoundManager.MusicAshestorm();
        }

        public void MusicAshestormBuildUp()
        {
            API.SoundManager.MusicAsheStormBuildUp();
        }

        public void MusicAshestormSetClimax()
        {
            API.SoundManager.MusicAsheStormSetClimax();
        }

        public void MusicAshestormDie()
        {
            API.SoundManager.MusicAsheStormDie();
        }

        #endregion


        #region Last Journey

        public void MusicLastJourney()
        {
            API.SoundManager.MusicLastJourney();
        }

        #endregion

        #region Credits

        public void MusicCredits()
        {
            API.SoundManager.MusicCredits();
        }

        #endregion

        #region Night times

        /// <summary>
        /// The three night wrappers forward to the methods of matching names.
        /// </summary>
        public void MusicNight()
        {
            API.SoundManager.MusicNight();
        }

        public void MusicNightAfterStorm()
        {
            API.SoundManager.MusicNightAfterStorm();
        }

        public void MusicNightAfterStormFadeOut()
        {
            API.SoundManager.MusicNightAfterStormFadeOut();
        }

        #endregion

        #region Ship

        /// <summary>
        /// The only wrapper without the Music prefix; it calls ShipHorn on the same SoundManager.
        /// </summary>
        public void ShipHorn()
        {
            API.SoundManager.ShipHorn();
        }

        #endregion

    }
}
