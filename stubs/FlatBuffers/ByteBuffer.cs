// Stand-in for the FlatBuffers 1.x C# runtime: ByteBuffer, a class over Google.FlatBuffers.ByteBuffer (which does the byte work).
namespace FlatBuffers
{
    /// <summary>Little-endian byte buffer read by the generated tables.</summary>
    public class ByteBuffer
    {
        internal readonly Google.FlatBuffers.ByteBuffer inner;

        public ByteBuffer(byte[] buffer)
        {
            inner = new Google.FlatBuffers.ByteBuffer(buffer);
        }

        public byte Get(int index) { return inner.Get(index); }
        public int GetInt(int index) { return inner.GetInt(index); }
        public long GetLong(int index) { return inner.GetLong(index); }
        public float GetFloat(int index) { return inner.GetFloat(index); }
    }
}
