/*
 * FlatBuffers table accessor and builder for a character's save entry, which holds a position and
 * a rotation struct.
 */
using FlatBuffers;

namespace Alvitec.FarLoneSails.SaveGame
{
    /// <summary>Save table CharacterData {pos: Vec3; rot: Quat}.</summary>
    public sealed class CharacterData : Table
    {
        public CharacterData __assign(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

        /// <summary>
        /// __offset reads the vtable slot, where 4 is field 0 (pos) and 6 is field 1 (rot). An
        /// offset of 0 means the field is absent, so null is returned and obj stays unfilled.
        /// </summary>
        public Vec3 GetPos(Vec3 obj) { int o = __offset(4); return o != 0 ? obj.__assign(o + bb_pos, bb) : null; }
        public Quat GetRot(Quat obj) { int o = __offset(6); return o != 0 ? obj.__assign(o + bb_pos, bb) : null; }

        /// <summary>
        /// StartObject(2) reserves the two slots that AddPos and AddRot fill as fields 0 and 1.
        /// Both must be called before EndCharacterData.
        /// </summary>
        public static void StartCharacterData(FlatBufferBuilder builder) { builder.StartObject(2); }
        public static void AddPos(FlatBufferBuilder builder, Offset<Vec3> posOffset) { builder.AddStruct(0, posOffset.Value, 0); }
        public static void AddRot(FlatBufferBuilder builder, Offset<Quat> rotOffset) { builder.AddStruct(1, rotOffset.Value, 0); }
        public static Offset<CharacterData> EndCharacterData(FlatBufferBuilder builder) { int o = builder.EndObject(); return new Offset<CharacterData>(o); }
    }
}
