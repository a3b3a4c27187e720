// Stand-in for the Unity engine: WWW (a yieldable download; file:// URLs are read from disk, other URLs fail since this stand-in has no network).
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
            catch (Exception) { }
            if (bytes == null) bytes = new byte[0];
        }
        public byte[] bytes { get; }
        public bool isDone => true;
        public override bool keepWaiting => false;
        public void Dispose() { }
    }
}
