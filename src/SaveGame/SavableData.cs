/*
 * Reads and writes the per-object table of a save point. Savable.GetOffset builds the byte vector
 * and three strings first, then opens the table and adds all six fields. The resulting offsets go
 * into SaveData's savables vector. Each reader looks up its slot in the vtable and falls back to a
 * default when the slot is absent.
 */
using FlatBuffers;

namespace Alvitec.FarLoneSails.SaveGame
{
    /// <summary>Save table SavableData {id, guid, name: string; scene: int; instanceId: int; buffer: [ubyte]}.</summary>
    public sealed class SavableData : Table
    {
        public SavableData __assign(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

        public string Id { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
        public string Guid { get { int o = __offset(6); return o != 0 ? __string(o + bb_pos) : null; } }
        public string Name { get { int o = __offset(8); return o != 0 ? __string(o + bb_pos) : null; } }
        /// <summary>
        /// A scene of 0 equals the default given to AddScene, so it is left out and reads back as 0
        /// from the missing slot. InstanceId behaves the same way.
        /// </summary>
        public int Scene { get { int o = __offset(10); return o != 0 ? bb.GetInt(o + bb_pos) : 0; } }
        public int InstanceId { get { int o = __offset(12); return o != 0 ? bb.GetInt(o + bb_pos) : 0; } }
        /// <summary>
        /// Valid j runs from 0 to BufferLength - 1. Each element is one byte, read at the vector
        /// start plus j.
        /// </summary>
        public byte GetBuffer(int j) { int o = __offset(14); return o != 0 ? bb.Get(__vector(o) + j * 1) : (byte)0; }
        public int BufferLength { get { int o = __offset(14); return o != 0 ? __vector_len(o) : 0; } }

        public static void StartSavableData(FlatBufferBuilder builder) { builder.StartObject(6); }
        public static void AddId(FlatBufferBuilder builder, StringOffset idOffset) { builder.AddOffset(0, idOffset.Value, 0); }
        public static void AddGuid(FlatBufferBuilder builder, StringOffset guidOffset) { builder.AddOffset(1, guidOffset.Value, 0); }
        public static void AddName(FlatBufferBuilder builder, StringOffset nameOffset) { builder.AddOffset(2, nameOffset.Value, 0); }
        public static void AddScene(FlatBufferBuilder builder, int scene) { builder.AddInt(3, scene, 0); }
        public static void AddInstanceId(FlatBufferBuilder builder, int instanceId) { builder.AddInt(4, instanceId, 0); }
        public static void AddBuffer(FlatBufferBuilder builder, VectorOffset bufferOffset) { builder.AddOffset(5, bufferOffset.Value, 0); }
        public static VectorOffset CreateBufferVector(FlatBufferBuilder builder, byte[] data)
        {
            // Bytes are added last to first because the builder fills its buffer backwards, which
            // leaves data[0] at the lowest address. data must not be null, since its Length is
            // read first.
            builder.StartVector(1, data.Length, 1);
            for (int i = data.Length - 1; i >= 0; i--) builder.AddByte(data[i]);
            return builder.EndVector();
        }
        public static Offset<SavableData> EndSavableData(FlatBufferBuilder builder) { int o = builder.EndObject(); return new Offset<SavableData>(o); }
    }
}
