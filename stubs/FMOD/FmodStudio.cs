// Stand-in for FMOD Studio's runtime API (FMOD.Studio): handles into a small in-memory table; nothing makes sound.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace FMOD.Studio
{
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }
    public enum PLAYBACK_STATE { PLAYING, SUSTAINING, STOPPED }
    public enum LOADING_STATE { UNLOADED, LOADING, LOADED, ERROR }
    public enum EVENT_PROPERTY { MINIMUM_DISTANCE, MAXIMUM_DISTANCE }

    /// <summary>The Studio system; always valid here.</summary>
    public struct System
    {
        /// <summary>
        /// Returns true even for a default struct, and update does no work; FMOD's isValid is false
        /// for a null handle.
        /// </summary>
        public bool isValid() { return true; }
        public RESULT update() { return RESULT.OK; }
    }

    /// <summary>The state behind all handles (copies of a handle share it). Tests may read or clear it.</summary>
    public static class StandInTable
    {
        internal sealed class Description
        {
            public string path;
            public LOADING_STATE sampleState = LOADING_STATE.UNLOADED;
        }

        internal sealed class Instance
        {
            public Description description;
            public PLAYBACK_STATE state = PLAYBACK_STATE.STOPPED;
            public bool released;
            public float volume = 1f, pitch = 1f;
            public readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        }

        internal sealed class BusState
        {
            public string path;
            public float volume = 1f;
            public bool mute, paused;
            public string printedVolume = "1.0";
        }

        static StandInTable() { UnityEngine.EngineLoop.Resetting += Clear; }

        private static long nextId = 1;
        private static readonly Dictionary<IntPtr, object> handles = new Dictionary<IntPtr, object>();
        private static readonly Dictionary<string, IntPtr> byPath = new Dictionary<string, IntPtr>();

        internal static IntPtr Add(object state)
        {
            var h = new IntPtr(nextId++);
            handles[h] = state;
            return h;
        }

        internal static T Get<T>(IntPtr h) where T : class
        {
            object o;
            return handles.TryGetValue(h, out o) ? o as T : null;
        }

        internal static void Remove(IntPtr h) { handles.Remove(h); }

        /// <summary>The one description or bus handle per path ("event:/..", "snapshot:/..", "bus:/..").</summary>
        internal static IntPtr ForPath(string path, Func<object> create)
        {
            IntPtr h;
            if (!byPath.TryGetValue(path, out h))
            {
                h = Add(create());
                byPath[path] = h;
            }
            return h;
        }

        /// <summary>Paths of the event instances now playing.</summary>
        public static List<string> PlayingEvents()
        {
            var list = new List<string>();
            foreach (var o in handles.Values)
            {
                var i = o as Instance;
                if (i != null && i.state == PLAYBACK_STATE.PLAYING) list.Add(i.description.path);
            }
            return list;
        }

        /// <summary>Forgets every event, instance and bus.</summary>
        public static void Clear()
        {
            handles.Clear();
            byPath.Clear();
        }

        internal static void Print(string line) { Console.WriteLine("FMOD: " + line); }

        internal static RESULT Result(object state) { return state != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE; }
    }

    public struct EventDescription
    {
        public IntPtr handle;

        private StandInTable.Description D { get { return StandInTable.Get<StandInTable.Description>(handle); } }

        public bool isValid() { return D != null; }

        public RESULT createInstance(out EventInstance instance)
        {
            var d = D;
            instance = new EventInstance();
            if (d != null) instance.handle = StandInTable.Add(new StandInTable.Instance { description = d });
            return StandInTable.Result(d);
        }

        /// <summary>No bank tells the stand-in otherwise: events are neither one-shots nor 3D.</summary>
        public RESULT isOneshot(out bool oneshot) { oneshot = false; return StandInTable.Result(D); }
        public RESULT is3D(out bool is3D) { is3D = false; return StandInTable.Result(D); }

        /// <summary>
        /// Sample data counts as loaded at once; in FMOD, loadSampleData is asynchronous and the
        /// state passes through LOADING first.
        /// </summary>
        public RESULT loadSampleData() { return SetSamples(LOADING_STATE.LOADED); }
        public RESULT unloadSampleData() { return SetSamples(LOADING_STATE.UNLOADED); }

        public RESULT getSampleLoadingState(out LOADING_STATE state)
        {
            var d = D;
            state = d != null ? d.sampleState : LOADING_STATE.ERROR;
            return StandInTable.Result(d);
        }

        private RESULT SetSamples(LOADING_STATE state)
        {
            var d = D;
            if (d != null) d.sampleState = state;
            return StandInTable.Result(d);
        }
    }

    public struct EventInstance
    {
        public IntPtr handle;

        private StandInTable.Instance I { get { return StandInTable.Get<StandInTable.Instance>(handle); } }

        public bool isValid() { return I != null; }
        public void clearHandle() { handle = IntPtr.Zero; }

        /// <summary>
        /// Goes straight to PLAYING; in FMOD an instance stays STARTING until the next system
        /// update.
        /// </summary>
        public RESULT start()
        {
            var i = I;
            if (i == null) return RESULT.ERR_INVALID_HANDLE;
            i.state = PLAYBACK_STATE.PLAYING;
            StandInTable.Print("start " + i.description.path);
            return RESULT.OK;
        }

        /// <summary>
        /// Stops at once in both modes; FMOD keeps an ALLOWFADEOUT stop in STOPPING while it fades,
        /// a state this enum lacks.
        /// </summary>
        public RESULT stop(STOP_MODE mode)
        {
            var i = I;
            if (i == null) return RESULT.ERR_INVALID_HANDLE;
            if (i.state != PLAYBACK_STATE.STOPPED)
            {
                i.state = PLAYBACK_STATE.STOPPED;
                StandInTable.Print("stop " + i.description.path + (mode == STOP_MODE.IMMEDIATE ? " (immediate)" : ""));
            }
            if (i.released) StandInTable.Remove(handle);
            return RESULT.OK;
        }

        /// <summary>Frees the instance now if it is stopped, else once it stops.</summary>
        public RESULT release()
        {
            var i = I;
            if (i == null) return RESULT.ERR_INVALID_HANDLE;
            i.released = true;
            if (i.state == PLAYBACK_STATE.STOPPED) StandInTable.Remove(handle);
            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            var i = I;
            state = i != null ? i.state : PLAYBACK_STATE.STOPPED;
            return StandInTable.Result(i);
        }

        public RESULT setVolume(float volume)
        {
            var i = I;
            if (i != null) i.volume = volume;
            return StandInTable.Result(i);
        }

        public RESULT getVolume(out float volume) { float f; return getVolume(out volume, out f); }

        public RESULT getVolume(out float volume, out float finalvolume)
        {
            var i = I;
            volume = finalvolume = i != null ? i.volume : 0f;
            return StandInTable.Result(i);
        }

        public RESULT setPitch(float pitch)
        {
            var i = I;
            if (i != null) i.pitch = pitch;
            return StandInTable.Result(i);
        }

        public RESULT getPitch(out float pitch, out float finalpitch)
        {
            var i = I;
            pitch = finalpitch = i != null ? i.pitch : 0f;
            return StandInTable.Result(i);
        }

        /// <summary>
        /// Any name is accepted and stored, and getParameterByName gives 0 with OK for an unset
        /// name; FMOD returns ERR_EVENT_NOTFOUND for a name the event has no parameter of.
        /// </summary>
        public RESULT setParameterValue(string name, float value)
        {
            var i = I;
            if (i == null) return RESULT.ERR_INVALID_HANDLE;
            i.parameters[name] = value;
            return RESULT.OK;
        }

        public RESULT setParameterByName(string name, float value)
        {
            return setParameterValue(name, value);
        }

        public RESULT getParameterByName(string name, out float value)
        {
            var i = I;
            value = 0f;
            if (i != null) i.parameters.TryGetValue(name, out value);
            return StandInTable.Result(i);
        }

        /// <summary>Nothing is heard, so properties, timeline position and 3D attributes are not kept.</summary>
        public RESULT setProperty(EVENT_PROPERTY index, float value) { return StandInTable.Result(I); }
        public RESULT setTimelinePosition(int position) { return StandInTable.Result(I); }
        public RESULT set3DAttributes(ATTRIBUTES_3D attributes) { return StandInTable.Result(I); }
    }

    public struct Bus
    {
        public IntPtr handle;

        private StandInTable.BusState B { get { return StandInTable.Get<StandInTable.BusState>(handle); } }

        /// <summary>Prints when the volume shown to one decimal changes.</summary>
        public RESULT setVolume(float volume)
        {
            var b = B;
            if (b == null) return RESULT.ERR_INVALID_HANDLE;
            b.volume = volume;
            string shown = volume.ToString("0.0", CultureInfo.InvariantCulture);
            if (shown != b.printedVolume)
            {
                b.printedVolume = shown;
                StandInTable.Print("bus " + b.path + " volume " + shown);
            }
            return RESULT.OK;
        }

        public RESULT getVolume(out float volume, out float finalvolume)
        {
            var b = B;
            volume = b != null ? b.volume : 0f;
            finalvolume = b != null && !b.mute ? b.volume : 0f;
            return StandInTable.Result(b);
        }

        public RESULT setMute(bool mute)
        {
            var b = B;
            if (b == null) return RESULT.ERR_INVALID_HANDLE;
            if (b.mute != mute) StandInTable.Print("bus " + b.path + (mute ? " muted" : " unmuted"));
            b.mute = mute;
            return RESULT.OK;
        }

        public RESULT getMute(out bool mute)
        {
            var b = B;
            mute = b != null && b.mute;
            return StandInTable.Result(b);
        }

        public RESULT setPaused(bool paused)
        {
            var b = B;
            if (b == null) return RESULT.ERR_INVALID_HANDLE;
            if (b.paused != paused) StandInTable.Print("bus " + b.path + (paused ? " paused" : " resumed"));
            b.paused = paused;
            return RESULT.OK;
        }

        public RESULT getPaused(out bool paused)
        {
            var b = B;
            paused = b != null && b.paused;
            return StandInTable.Result(b);
        }
    }
}
