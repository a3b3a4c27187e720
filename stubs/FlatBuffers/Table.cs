// Stand-in for the FlatBuffers 1.x C# runtime: Table and Struct, the base classes of generated tables, reading through Google.FlatBuffers.Table.
namespace FlatBuffers
{
    /// <summary>Base of a generated table: a position in a ByteBuffer and the vtable lookups.</summary>
    public abstract class Table
    {
        protected int bb_pos;
        protected ByteBuffer bb;

        private Google.FlatBuffers.Table Inner { get { return new Google.FlatBuffers.Table(bb_pos, bb.inner); } }

        /// <summary>Offset of a field from bb_pos, 0 when the field is absent.</summary>
        protected int __offset(int vtableOffset) { return Inner.__offset(vtableOffset); }

        /// <summary>Follows the uoffset stored at offset.</summary>
        protected int __indirect(int offset) { return Inner.__indirect(offset); }

        protected string __string(int offset) { return Inner.__string(offset); }

        protected int __vector_len(int offset) { return Inner.__vector_len(offset); }

        /// <summary>Position of the first element of the vector field.</summary>
        protected int __vector(int offset) { return Inner.__vector(offset); }

        protected static bool __has_identifier(ByteBuffer bb, string ident)
        {
            return Google.FlatBuffers.Table.__has_identifier(bb.inner, ident);
        }
    }

    /// <summary>Base of a generated struct (fixed-size, stored inline).</summary>
    public abstract class Struct
    {
        protected int bb_pos;
        protected ByteBuffer bb;
    }
}
