/*
 * Defines the root table of a save point. A writer builds the savables vector and the character
 * and vehicle tables first, then calls StartSaveData, adds the fields, ends the table and finishes
 * the buffer with the "FLSV" identifier. On load, GetRootAsSaveData locates the root, and the Get
 * methods walk into child tables over the same ByteBuffer, either creating wrapper objects or
 * reusing the ones passed in.
 */
using FlatBuffers;

namespace Alvitec.FarLoneSails.SaveGame
{
    /// <summary>
    /// Save table SaveData {date: long (ticks); screenshot: [ubyte]; savables: [SavableData]; character: CharacterData; vehicle: VehicleData},
    /// root of a save point file (identifier "FLSV").
    /// </summary>
    public sealed class SaveData : Table
    {
        /// <summary>
        /// Reads the root table's offset from the buffer's first four bytes, so the save data must
        /// start at index 0 of the ByteBuffer.
        /// </summary>
        public static SaveData GetRootAsSaveData(ByteBuffer _bb) { return new SaveData().__assign(_bb.GetInt(0), _bb); }
        public static bool SaveDataBufferHasIdentifier(ByteBuffer _bb) { return __has_identifier(_bb, "FLSV"); }
        public SaveData __assign(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

        public long Date { get { int o = __offset(4); return o != 0 ? bb.GetLong(o + bb_pos) : 0L; } }
        public byte GetScreenshot(int j) { int o = __offset(6); return o != 0 ? bb.Get(__vector(o) + j * 1) : (byte)0; }
        public int ScreenshotLength { get { int o = __offset(6); return o != 0 ? __vector_len(o) : 0; } }
        /// <summary>
        /// Each element is a 4-byte offset that __indirect follows to its table. A new wrapper is
        /// made on every call, and j must be below SavablesLength.
        /// </summary>
        public SavableData GetSavables(int j) { int o = __offset(8); return o != 0 ? new SavableData().__assign(__indirect(__vector(o) + j * 4), bb) : null; }
        public int SavablesLength { get { int o = __offset(8); return o != 0 ? __vector_len(o) : 0; } }
        /// <summary>
        /// obj becomes the returned wrapper, so it must be non-null whenever the field is present.
        /// An absent field gives null.
        /// </summary>
        public CharacterData GetCharacter(CharacterData obj) { int o = __offset(10); return o != 0 ? obj.__assign(__indirect(o + bb_pos), bb) : null; }
        public VehicleData GetVehicle(VehicleData obj) { int o = __offset(12); return o != 0 ? obj.__assign(__indirect(o + bb_pos), bb) : null; }

        public static void StartSaveData(FlatBufferBuilder builder) { builder.StartObject(5); }
        public static void AddDate(FlatBufferBuilder builder, long date) { builder.AddLong(0, date, 0L); }
        public static void AddSavables(FlatBufferBuilder builder, VectorOffset savablesOffset) { builder.AddOffset(2, savablesOffset.Value, 0); }
        public static VectorOffset CreateSavablesVector(FlatBufferBuilder builder, Offset<SavableData>[] data)
        {
            builder.StartVector(4, data.Length, 4);
            for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value);
            return builder.EndVector();
        }
        public static void AddCharacter(FlatBufferBuilder builder, Offset<CharacterData> characterOffset) { builder.AddOffset(3, characterOffset.Value, 0); }
        public static void AddVehicle(FlatBufferBuilder builder, Offset<VehicleData> vehicleOffset) { builder.AddOffset(4, vehicleOffset.Value, 0); }
        public static Offset<SaveData> EndSaveData(FlatBufferBuilder builder) { int o = builder.EndObject(); return new Offset<SaveData>(o); }
        public static void FinishSaveDataBuffer(FlatBufferBuilder builder, Offset<SaveData> offset) { builder.Finish(offset.Value, "FLSV"); }
    }
}
