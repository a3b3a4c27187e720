// Stand-in for the FlatBuffers 1.x C# runtime: the offset handles (Offset<T> of class tables, VectorOffset, StringOffset).
namespace FlatBuffers
{
    /// <summary>Offset of a table or struct of type T in a builder.</summary>
    public struct Offset<T> where T : class
    {
        public int Value;
        public Offset(int value) { Value = value; }
    }

    public struct VectorOffset
    {
        public int Value;
        public VectorOffset(int value) { Value = value; }
    }

    public struct StringOffset
    {
        public int Value;
        public StringOffset(int value) { Value = value; }
    }
}
