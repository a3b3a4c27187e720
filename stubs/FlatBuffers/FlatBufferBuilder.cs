// Stand-in for the FlatBuffers 1.x C# runtime: FlatBufferBuilder, handing the building to Google.FlatBuffers.FlatBufferBuilder.
namespace FlatBuffers
{
    /// <summary>Builds a flatbuffer back to front, as the generated Create/Start/Add/End methods drive it.</summary>
    public class FlatBufferBuilder
    {
        private readonly Google.FlatBuffers.FlatBufferBuilder inner;

        public FlatBufferBuilder(int initialSize)
        {
            inner = new Google.FlatBuffers.FlatBufferBuilder(initialSize);
        }

        /// <summary>Current offset from the end of the buffer.</summary>
        public int Offset { get { return inner.Offset; } }

        public void Clear() { inner.Clear(); }

        // Inline values (structs, vector elements)
        public void Prep(int size, int additionalBytes) { inner.Prep(size, additionalBytes); }
        public void PutFloat(float x) { inner.PutFloat(x); }
        public void AddByte(byte x) { inner.AddByte(x); }
        public void AddInt(int x) { inner.AddInt(x); }
        public void AddOffset(int off) { inner.AddOffset(off); }

        // Vectors
        public void StartVector(int elemSize, int count, int alignment) { inner.StartVector(elemSize, count, alignment); }
        public VectorOffset EndVector() { return new VectorOffset(inner.EndVector().Value); }

        public StringOffset CreateString(string s) { return new StringOffset(inner.CreateString(s).Value); }

        // Tables: fields equal to their default are left out
        public void StartObject(int numfields) { inner.StartTable(numfields); }
        public int EndObject() { return inner.EndTable(); }
        public void AddBool(int o, bool x, bool d) { inner.AddBool(o, x, d); }
        public void AddInt(int o, int x, int d) { inner.AddInt(o, x, d); }
        public void AddLong(int o, long x, long d) { inner.AddLong(o, x, d); }
        public void AddFloat(int o, float x, double d) { inner.AddFloat(o, x, d); }
        public void AddOffset(int o, int x, int d) { inner.AddOffset(o, x, d); }
        public void AddStruct(int o, int x, int d) { inner.AddStruct(o, x, d); }

        public void Finish(int rootTable, string fileIdentifier) { inner.Finish(rootTable, fileIdentifier); }

        /// <summary>A copy of the finished bytes.</summary>
        public byte[] SizedByteArray() { return inner.SizedByteArray(); }
    }
}
