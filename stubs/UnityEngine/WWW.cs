// Stand-in for the Unity engine: WWW (a yieldable download; file:// URLs are read from disk, other URLs fail with an error since this stand-in has no network).
using System;
using System.IO;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public WWW(string url)
        {
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile) bytes = File.ReadAllBytes(uri.LocalPath);
            }
            catch (Exception e) { error = e.Message; }
            if (bytes == null) { bytes = new byte[0]; error = error ?? "Cannot connect to destination host"; }
        }
        public byte[] bytes { get; }
        public string error { get; }
        /// <summary>
        /// Always true: the constructor reads at once, unlike Unity.
        /// </summary>
        public bool isDone => true;
        public override bool keepWaiting => false;
        public void Dispose() { }
    }
}
