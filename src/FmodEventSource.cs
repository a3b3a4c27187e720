/*
 * Plays one FMOD Studio event from a Unity object. It looks up the event description on first
 * need, creates or reuses an instance, and attaches a 3D instance to the cached Transform and
 * Rigidbody or Rigidbody2D. Changes made while no instance is playing are held in fields and
 * applied by Play and InitInstance: the Params array, NaN-marked pending volume and pitch, and the
 * override distances. Stop, ForceStop and OnDestroy release the instance, so the next Play builds
 * a new one.
 */
using System.Collections;
using UnityEngine;
using FMODUnity;
using System;
using FMOD.Studio;
using Alvitec.Toolset.PostProcessor;

namespace Alvitec.FarLoneSails
{
    [AddComponentMenu("FarLoneSails/Sound/Fmod Event Source")]
    public sealed class FmodEventSource : PostProcessBehaviour
    {
        [EventRef]
        public string Event = string.Empty;

        public bool AllowFadeout = true;
        public bool TriggerOnce;
        public bool Preload;
        public ParamRef[] Params;
        public bool OverrideAttenuation;
        public float OverrideMinDistance = -1f;
        public float OverrideMaxDistance = -1f;

        private EventDescription eventDescription;
        private EventInstance instance;
        private bool hasTriggered;
        private bool isQuitting;
        private bool is3D;
        private const string snapShotText = "snapshot";
        /// <summary>
        /// NaN means nothing is pending. SetVolume stores a value here while the instance is
        /// missing or stopped, and Play applies it once and resets it to NaN.
        /// </summary>
        private float setVolume = float.NaN;
        private float setPitch = float.NaN;

        /// <summary>
        /// Out targets for the FMOD getters; GetVolume and GetPitch return the final value rather
        /// than the one last set.
        /// </summary>
        private float volume;
        private float pitch;
        private float finalVolume;
        private float finalPitch;

        // Cache components for sound to track properly
        [SerializeField, HideInInspector]
        private Rigidbody rigidBody;
        [SerializeField, HideInInspector]
        private Rigidbody2D rigidBody2D;
        [SerializeField, HideInInspector]
        private Transform transform;


        /// <summary>
        /// Lets OnDestroy skip stopping and unloading during application shutdown.
        /// </summary>
        private void OnApplicationQuit()
        {
            isQuitting = true;
        }

        /// <summary>
        /// Stops immediately, ignoring AllowFadeout, and detaches the instance from this object.
        /// Sample data is unloaded only when Preload requested it in Start.
        /// </summary>
        private void OnDestroy()
        {
            if (!isQuitting)
            {
                if (instance.isValid())
                {
                    ForceStop();
                    RuntimeManager.DetachInstanceFromGameObject(instance);
                }
                if (Preload)
                {
                    eventDescription.unloadSampleData();
                }
            }
        }

        public float GetVolume()
        {
            instance.getVolume(out volume, out finalVolume);
            return finalVolume;
        }

        /// <summary>
        /// For example, SetVolume(0.5f) before Play stores 0.5. The next Play applies it and clears
        /// it, so a later Play keeps whatever volume the instance then has.
        /// </summary>
        public void SetVolume(float volume)
        {
            if (!instance.isValid() || !IsPlaying())
            {
                setVolume = volume;
            }
            else
            {
                instance.setVolume(volume);
            }
        }

        /// <summary>
        /// With a live instance the distances go straight to its properties. Otherwise, in play
        /// mode, they replace the override fields that InitInstance applies for 3D events when
        /// OverrideAttenuation is set. In edit mode with no instance nothing changes.
        /// </summary>
        public void SetOverrideDistance(float min, float max)
        {
            if (instance.isValid())
            {
                instance.setProperty(EVENT_PROPERTY.MINIMUM_DISTANCE, min);
                instance.setProperty(EVENT_PROPERTY.MAXIMUM_DISTANCE, max);
            }
            else if (Application.isPlaying)
            {
                OverrideMinDistance = min;
                OverrideMaxDistance = max;
            }
        }

        public float GetPitch()
        {
            instance.getPitch(out pitch, out finalPitch);
            return finalPitch;
        }

        public void SetPitch(float pitch)
        {
            if (!instance.isValid() || !IsPlaying())
            {
                setPitch = pitch;
            }
            else
            {
                instance.setPitch(pitch);
            }

        }

        /// <summary>
        /// Fills the serialized component cache that InitInstance reads when attaching 3D
        /// instances.
        /// </summary>
        public override void OnPostProcess()
        {
            // Find cached components, after PostProcess
            rigidBody = GetComponent<Rigidbody>();
            rigidBody2D = GetComponent<Rigidbody2D>();
            transform = GetComponent<Transform>();
        }

        /// <summary>
        /// Library order is enforced before the preload coroutine makes its first FMOD call.
        /// </summary>
        void Start()
        {
            RuntimeUtils.EnforceLibraryOrder();
            if (Preload)
            {
                StartCoroutine(IPreload());
            }
        }

        /// <summary>
        /// Exact, case-sensitive name match; returns the first index, or -1 when no entry has that
        /// name.
        /// </summary>
        int GetParameterPosition(string name)
        {
            for (int i = 0; i < Params.Length; i++)
            {
                if (Params[i].Name.Equals(name))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Requests sample loading, then polls once per frame until the state leaves LOADING,
        /// whether it ends loaded or failed.
        /// </summary>
        IEnumerator IPreload()
        {
            CheckEventDescription();
            eventDescription.loadSampleData();
            // Runs one Studio update between the load request and the first state query.
            RuntimeManager.StudioSystem.update();
            LOADING_STATE state;
            eventDescription.getSampleLoadingState(out state);

            while (state == LOADING_STATE.LOADING)
            {
                yield return null;
                eventDescription.getSampleLoadingState(out state);
            }
        }

        /// <summary>
        /// Both the one-shot and 3D flags are read fresh on each call, before the instance is
        /// reused or replaced.
        /// </summary>
        public void InitInstance()
        {
            CheckEventDescription();
            bool isOneShot = false;

            // Events whose path starts with "snapshot" in any case skip the one-shot query and are
            // treated as not one-shot.
            if (!Event.StartsWith(snapShotText, StringComparison.CurrentCultureIgnoreCase))
            {
                eventDescription.isOneshot(out isOneShot);
            }

            eventDescription.is3D(out is3D);

            if (!instance.isValid())
            {
                instance.clearHandle();
            }

            // A one-shot gets a new instance on every Play. The old one is released without being
            // stopped, so its sound can finish.
            if (isOneShot && instance.isValid())
            {
                instance.release();
                instance.clearHandle();
            }

            if (!instance.isValid())
            {
                eventDescription.createInstance(out instance);

                // A 3D instance follows the Rigidbody when one is cached, otherwise the
                // Rigidbody2D.
                if (is3D)
                {
                    if (rigidBody)
                    {
                        instance.set3DAttributes(RuntimeUtils.To3DAttributes(gameObject, rigidBody));
                        RuntimeManager.AttachInstanceToGameObject(instance, transform, rigidBody);
                    }
                    else
                    {
                        instance.set3DAttributes(RuntimeUtils.To3DAttributes(gameObject, rigidBody2D));
                        RuntimeManager.AttachInstanceToGameObject(instance, transform, rigidBody2D);
                    }
                }
            }
            // Also runs for a reused instance, so the override distances are reapplied on each
            // Play.
            if (is3D && OverrideAttenuation)
            {
                SetOverrideDistance(OverrideMinDistance, OverrideMaxDistance);
            }
        }

        public bool InstanceExists()
        {
            return instance.isValid();
        }

        void CheckEventDescription()
        {
            if (!eventDescription.isValid())
            {
                eventDescription = RuntimeManager.GetEventDescription(Event);
            }
        }

        /// <summary>
        /// Returns silently once TriggerOnce has fired, or when no event path is set.
        /// </summary>
        public void Play()
        {
            if (TriggerOnce && hasTriggered)
            {
                return;
            }

            if (String.IsNullOrEmpty(Event))
            {
                return;
            }

            InitInstance();

            // Every stored parameter is pushed on each Play, including values SetParameter saved
            // while the event was stopped.
            for (int i = 0; i < Params.Length; i++)
            {
                instance.setParameterValue(Params[i].Name, Params[i].Value);
            }

            if (!float.IsNaN(setVolume))
            {
                instance.setVolume(setVolume);
                setVolume = float.NaN;
            }

            if (!float.IsNaN(setPitch))
            {
                instance.setPitch(setPitch);
                setPitch = float.NaN;
            }

            instance.start();
            hasTriggered = true;
        }

        /// <summary>
        /// Releasing and clearing the handle means IsPlaying turns false and the next Play creates
        /// a fresh instance.
        /// </summary>
        public void Stop()
        {
            if (instance.isValid())
            {
                instance.stop(AllowFadeout ? STOP_MODE.ALLOWFADEOUT : STOP_MODE.IMMEDIATE);
                instance.release();
                instance.clearHandle();
            }
        }

        public void SetTimelineToStart()
        {
            if (instance.isValid())
            {
                instance.setTimelinePosition(0);
            }
        }

        public void ForceStop()
        {
            if (instance.isValid())
            {
                instance.stop(STOP_MODE.IMMEDIATE);
                instance.release();
                instance.clearHandle();
            }
        }

        /// <summary>
        /// Updates every entry with that name, not just the first. A name missing from Params is
        /// ignored even while playing, and a stopped event gets the value on its next Play.
        /// </summary>
        public void SetParameter(string name, float value)
        {
            for (int i = 0; i < Params.Length; i++)
            {
                if (Params[i].Name.Equals(name))
                {
                    if (instance.isValid() && IsPlaying())
                    {
                        instance.setParameterValue(name, value);
                    }
                    Params[i].Value = value;
                }
            }
        }

        /// <summary>
        /// Any state other than STOPPED counts as playing, including starting and stopping.
        /// </summary>
        public bool IsPlaying()
        {
            PLAYBACK_STATE playbackState;
            if (instance.isValid())
            {
                instance.getPlaybackState(out playbackState);
                return !playbackState.Equals(PLAYBACK_STATE.STOPPED);
            }
            return false;
        }
    }
}
