/*
 * Fixed-size position and rotation records stored inline inside save tables. The Create methods
 * write the floats into the builder, and the readers read them back at fixed 4-byte steps from the
 * struct's start.
 */
using FlatBuffers;

namespace Alvitec.FarLoneSails.SaveGame
{
    /// <summary>Save struct Vec3 {x, y, z: float}, stored inline in its table.</summary>
    public sealed class Vec3 : Struct
    {
        public Vec3 __assign(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

        public float X { get { return bb.GetFloat(bb_pos + 0); } }
        public float Y { get { return bb.GetFloat(bb_pos + 4); } }
        public float Z { get { return bb.GetFloat(bb_pos + 8); } }

        public static Offset<Vec3> CreateVec3(FlatBufferBuilder builder, float X, float Y, float Z)
        {
            // Aligns to 4 and reserves 12 bytes, then puts Z, Y, X because the builder writes
            // backwards; this leaves X at offset 0, Y at 4 and Z at 8. The returned position must
            // be passed to AddStruct straight away, inside the open table.
            builder.Prep(4, 12);
            builder.PutFloat(Z);
            builder.PutFloat(Y);
            builder.PutFloat(X);
            return new Offset<Vec3>(builder.Offset);
        }
    }

    /// <summary>Save struct Quat {x, y, z, w: float}, stored inline in its table.</summary>
    public sealed class Quat : Struct
    {
        public Quat __assign(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

        public float X { get { return bb.GetFloat(bb_pos + 0); } }
        public float Y { get { return bb.GetFloat(bb_pos + 4); } }
        public float Z { get { return bb.GetFloat(bb_pos + 8); } }
        public float W { get { return bb.GetFloat(bb_pos + 12); } }

        public static Offset<Quat> CreateQuat(FlatBufferBuilder builder, float X, float Y, float Z, float W)
        {
            builder.Prep(4, 16);
            builder.PutFloat(W);
            builder.PutFloat(Z);
            builder.PutFloat(Y);
            builder.PutFloat(X);
            return new Offset<Quat>(builder.Offset);
        }
    }
}
