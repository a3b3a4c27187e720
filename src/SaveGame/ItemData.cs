/*
 * FlatBuffers accessor and builder for one item's save record. The record is written as the root
 * of its own buffer, marked with a file identifier.
 */
using FlatBuffers;

namespace Alvitec.FarLoneSails.SaveGame
{
    /// <summary>Save table ItemData {pos: Vec3; parent: int; isTaken: bool}, root of an item's own buffer (identifier "ITEM").</summary>
    public sealed class ItemData : Table
    {
        /// <summary>
        /// The buffer's first int is the offset to the root table. ItemDataBufferHasIdentifier can
        /// check the identifier before this is read.
        /// </summary>
        public static ItemData GetRootAsItemData(ByteBuffer _bb) { return new ItemData().__assign(_bb.GetInt(0), _bb); }
        public static bool ItemDataBufferHasIdentifier(ByteBuffer _bb) { return __has_identifier(_bb, "ITEM"); }
        public ItemData __assign(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

        /// <summary>
        /// Each read allocates a new Vec3 and gives null when the field is absent.
        /// </summary>
        public Vec3 Pos { get { int o = __offset(4); return o != 0 ? new Vec3().__assign(o + bb_pos, bb) : null; } }
        /// <summary>
        /// Absent fields read as 0 and false, the same defaults AddInt and AddBool skip writing.
        /// </summary>
        public int Parent { get { int o = __offset(6); return o != 0 ? bb.GetInt(o + bb_pos) : 0; } }
        public bool IsTaken { get { int o = __offset(8); return o != 0 && bb.Get(o + bb_pos) != 0; } }

        public static void StartItemData(FlatBufferBuilder builder) { builder.StartObject(3); }
        public static void AddPos(FlatBufferBuilder builder, Offset<Vec3> posOffset) { builder.AddStruct(0, posOffset.Value, 0); }
        public static void AddParent(FlatBufferBuilder builder, int parent) { builder.AddInt(1, parent, 0); }
        public static void AddIsTaken(FlatBufferBuilder builder, bool isTaken) { builder.AddBool(2, isTaken, false); }
        public static Offset<ItemData> EndItemData(FlatBufferBuilder builder) { int o = builder.EndObject(); return new Offset<ItemData>(o); }
        /// <summary>
        /// Finish writes the root offset and the identifier, so it must come after EndItemData.
        /// </summary>
        public static void FinishItemDataBuffer(FlatBufferBuilder builder, Offset<ItemData> offset) { builder.Finish(offset.Value, "ITEM"); }
    }
}
