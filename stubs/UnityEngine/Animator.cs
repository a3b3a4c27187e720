// Stand-in for the Unity engine: Animator, Cloth (plain: they keep the values set on them; no state machine runs).
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();

        static uint[] s_Crc;
        // Unity's hash of a state or parameter name: CRC-32 of its UTF-8 bytes.
        public static int StringToHash(string name)
        {
            if (s_Crc == null)
            {
                var t = new uint[256];
                for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[n] = c; }
                s_Crc = t;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? "")) crc = s_Crc[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return (int)(crc ^ 0xFFFFFFFFu);
        }

        public void SetBool(int id, bool value) => m_Bools[id] = value;
        public void SetFloat(int id, float value) => m_Floats[id] = value;
        // A trigger stays set (no state machine consumes it here).
        public void SetTrigger(int id) => m_Bools[id] = true;

        // No controller is assigned: no layer is found.
        public int GetLayerIndex(string layerName) => -1;
    }

    public sealed class Cloth : Component
    {
        public bool enabled { get; set; } = true;
        public Vector3 externalAcceleration { get; set; }
        public Vector3 randomAcceleration { get; set; }
        public float damping { get; set; }
    }
}
