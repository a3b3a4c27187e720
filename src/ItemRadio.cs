/*
 * Switches a radio item between music and static as it moves in and out of music source triggers.
 * Entering a source moves that source's music event onto the radio, fades it in and turns the
 * radio on, which stops and hides the noise event. Leaving a source starts a fade-out that hands
 * the event back to its source once it stops, and turns the radio off, which shows the noise and
 * plays it if the item is held. Awake hooks OnDelete to the saver's recreation callback, so the
 * music is returned before the item is rebuilt.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using Alvitec.Toolset;
using Alvitec.FarLoneSails.SaveGame;

/// <summary>
/// Holds all local parameters for the radio item
/// </summary>
namespace Alvitec.FarLoneSails
{
    public class ItemRadio : MonoBehaviour, ITriggerProxyTarget
    {
        //References
        [Header("References")]
        [SerializeField]
        private Item item;
        [SerializeField]
        private Savable itemSaver;
        //Fmod
        [SerializeField]
        private FmodEvent noiseSound;
        [SerializeField]
        private FmodEvent currentMusic;

        //Events
        [Header("Events")]
        [SerializeField]
        private UnityEvent onTurnOn;
        [SerializeField]
        private UnityEvent onTurnOff;

        /// <summary>
        /// The last source entered or left. OnDelete uses it to know where to return the music.
        /// </summary>
        private TriggerRadioSource source;
        /// <summary>
        /// Non-null only while a fade-out is running.
        /// </summary>
        private Coroutine fadeOutRoutine;

        /// <summary>
        /// After radio collision
        /// </summary>
        /// <param name="collider"></param>
        public void OnTriggerEnterProxy(Collider collider)
        {
            source = collider.GetComponent<TriggerRadioSource>();
            if (source != null)
            {
                //Set Music
                currentMusic = source.GetMusic();
                currentMusic.GetTransform().SetParent(item.GetTransform());
                currentMusic.GetTransform().localPosition = Vector3.zero;

                //Check if coroutine for fadeout is running
                if (fadeOutRoutine != null)
                {
                    // The pending fade works on the currentMusic field, so left running it would
                    // stop and move away the music that was just set.
                    StopCoroutine(fadeOutRoutine);
                    fadeOutRoutine = null;
                }

                //Let the music fade in
                currentMusic.Play(source.GetPlayFadeTime());
                SetOn(true);
            }
        }

        /// <summary>
        /// After radio collision
        /// </summary>
        /// <param name="collider"></param>
        public void OnTriggerExitProxy(Collider collider)
        {
            source = collider.GetComponent<TriggerRadioSource>();
            if (source != null)
            {
                // Only one fade runs at a time. A second exit during a fade does not start another
                // one.
                if (fadeOutRoutine == null)
                {
                    fadeOutRoutine = StartCoroutine(FadeOut(source));
                }
                SetOn(false);
            }
        }

        /// <summary>
        /// On Despawn of radio
        /// </summary>
        public void OnDelete ()
        {
            // Acts only while music is still held, so it does nothing after a finished fade has
            // set currentMusic to null.
            if (source != null && currentMusic != null)
            {
                currentMusic.enabled = true;
                currentMusic.Stop();
                currentMusic.GetTransform().SetParent(source.GetTransform());
                currentMusic.GetTransform().localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// Fades out the music when the radio collision exits the trigger range
        /// </summary>
        private IEnumerator FadeOut (TriggerRadioSource source)
        {
            currentMusic.Stop(source.GetStopFadeTime());

            // Polled once per frame until the fade ends, and only then is the event moved back.
            while(currentMusic.IsPlaying())
            {
                yield return null;
            }

            currentMusic.GetTransform().SetParent(source.GetTransform());
            currentMusic.GetTransform().localPosition = Vector3.zero;

            currentMusic = null;
            fadeOutRoutine = null;
            yield return null;
        }

        private void Awake()
        {
            itemSaver.onBeforeRecreation += OnDelete;
        }

        /// <summary>
        /// True between a source entry and the following exit. Read by TriggerAchievement.
        /// </summary>
        private bool isActive;
        /// <summary>
        /// Switches noisefilter
        /// </summary>
        /// <param name="state"></param>
        public void SetOn (bool state)
        {
            isActive = state;

            if (state)
            {
                if (noiseSound.IsPlaying())
                {
                    noiseSound.Stop();
                }

                noiseSound.gameObject.SetActive(false);

                onTurnOn.Invoke();
            }
            else
            {
                noiseSound.gameObject.SetActive(true);

                // Static is played only while the item is taken. Otherwise the noise object is
                // just reactivated.
                if (item.IsTaken())
                {
                    noiseSound.Play();
                }

                onTurnOff.Invoke();
            }
        }

        //Little helper funcs
        public void TriggerAchievement ()
        {
            // The achievement fires only while the radio is on.
            if (isActive)
            {
                API.AchievementManager.SoundOfSilence();
            }
        }
    }
}
