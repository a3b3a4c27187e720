/*
 * Defines one small table per vehicle module, each reached through its own VehicleData getter.
 * Every table starts with an enabled flag in slot 0. The motor, sail, oven and item collector
 * tables add a health float in slot 1 whose default is -1, and the motor and item collector carry
 * further data. Each Add call goes between its table's Start and End methods, after any vector it
 * needs has been built. Each reader falls back to the field's default when the slot is missing, so
 * a table written with only some fields still reads back completely.
 */
using FlatBuffers;

namespace Alvitec.FarLoneSails.SaveGame
{
    /// <summary>Save table VehicleMotorData {enabled: bool; health: float; distance: float; energy: float; brokenWheels: bool} (health -1: not stored).</summary>
    public sealed class VehicleMotorData : Table
    {
        public VehicleMotorData __assign(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

        /// <summary>
        /// Enabled is slot 0 at vtable offset 4. False equals the default, so a disabled module
        /// writes no field and reads back as false.
        /// </summary>
        public bool Enabled { get { int o = __offset(4); return o != 0 && bb.Get(o + bb_pos) != 0; } }
        /// <summary>
        /// A missing slot reads -1, the same default AddHealth skips writing, so a stored -1 and an
        /// unwritten health read the same. For example, AddHealth(builder, -1f) adds no bytes and
        /// Health returns -1.
        /// </summary>
        public float Health { get { int o = __offset(6); return o != 0 ? bb.GetFloat(o + bb_pos) : -1f; } }
        /// <summary>
        /// Distance and energy default to 0, so zero values are left out and read back as 0f.
        /// </summary>
        public float Distance { get { int o = __offset(8); return o != 0 ? bb.GetFloat(o + bb_pos) : 0f; } }
        public float Energy { get { int o = __offset(10); return o != 0 ? bb.GetFloat(o + bb_pos) : 0f; } }
        /// <summary>
        /// Slot 4 at vtable offset 12, the last of the five slots opened by StartVehicleMotorData.
        /// </summary>
        public bool BrokenWheels { get { int o = __offset(12); return o != 0 && bb.Get(o + bb_pos) != 0; } }

        /// <summary>
        /// Five slots. The Add calls may come in any order while the table is open, because each
        /// one names its slot.
        /// </summary>
        public static void StartVehicleMotorData(FlatBufferBuilder builder) { builder.StartObject(5); }
        public static void AddEnabled(FlatBufferBuilder builder, bool enabled) { builder.AddBool(0, enabled, false); }
        /// <summary>
        /// The default is passed as a double and compared with the float value. -1 converts
        /// exactly, so a health of -1f is skipped.
        /// </summary>
        public static void AddHealth(FlatBufferBuilder builder, float health) { builder.AddFloat(1, health, -1.0); }
        public static void AddDistance(FlatBufferBuilder builder, float distance) { builder.AddFloat(2, distance, 0.0); }
        public static void AddEnergy(FlatBufferBuilder builder, float energy) { builder.AddFloat(3, energy, 0.0); }
        public static void AddBrokenWheels(FlatBufferBuilder builder, bool brokenWheels) { builder.AddBool(4, brokenWheels, false); }
        /// <summary>
        /// EndObject writes the vtable for the fields that were added and returns the table's
        /// offset for VehicleData.AddMotor.
        /// </summary>
        public static Offset<VehicleMotorData> EndVehicleMotorData(FlatBufferBuilder builder) { int o = builder.EndObject(); return new Offset<VehicleMotorData>(o); }
    }

    /// <summary>Save table VehicleSailData {enabled: bool; health: float} (health -1: not stored).</summary>
    public sealed class VehicleSailData : Table
    {
        public VehicleSailData __assign(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

        public bool Enabled { get { int o = __offset(4); return o != 0 && bb.Get(o + bb_pos) != 0; } }
        /// <summary>
        /// Same two-slot layout and -1 default as the motor's first two fields. A Health of -1
        /// means the slot was left out or held the default.
        /// </summary>
        public float Health { get { int o = __offset(6); return o != 0 ? bb.GetFloat(o + bb_pos) : -1f; } }

        public static void StartVehicleSailData(FlatBufferBuilder builder) { builder.StartObject(2); }
        public static void AddEnabled(FlatBufferBuilder builder, bool enabled) { builder.AddBool(0, enabled, false); }
        public static void AddHealth(FlatBufferBuilder builder, float health) { builder.AddFloat(1, health, -1.0); }
        public static Offset<VehicleSailData> EndVehicleSailData(FlatBufferBuilder builder) { int o = builder.EndObject(); return new Offset<VehicleSailData>(o); }
    }

    /// <summary>Save table VehicleOvenData {enabled: bool; health: float} (health -1: not stored).</summary>
    public sealed class VehicleOvenData : Table
    {
        public VehicleOvenData __assign(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

        public bool Enabled { get { int o = __offset(4); return o != 0 && bb.Get(o + bb_pos) != 0; } }
        public float Health { get { int o = __offset(6); return o != 0 ? bb.GetFloat(o + bb_pos) : -1f; } }

        /// <summary>
        /// Two slots, enabled then health, each left out when it equals its default.
        /// </summary>
        public static void StartVehicleOvenData(FlatBufferBuilder builder) { builder.StartObject(2); }
        public static void AddEnabled(FlatBufferBuilder builder, bool enabled) { builder.AddBool(0, enabled, false); }
        public static void AddHealth(FlatBufferBuilder builder, float health) { builder.AddFloat(1, health, -1.0); }
        public static Offset<VehicleOvenData> EndVehicleOvenData(FlatBufferBuilder builder) { int o = builder.EndObject(); return new Offset<VehicleOvenData>(o); }
    }

    /// <summary>Save table VehicleItemCollectorData {enabled: bool; health: float; items: [int]} (health -1: not stored).</summary>
    public sealed class VehicleItemCollectorData : Table
    {
        public VehicleItemCollectorData __assign(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

        public bool Enabled { get { int o = __offset(4); return o != 0 && bb.Get(o + bb_pos) != 0; } }
        public float Health { get { int o = __offset(6); return o != 0 ? bb.GetFloat(o + bb_pos) : -1f; } }
        /// <summary>
        /// Each item is a 4-byte int read at the vector start plus j * 4. Valid j runs from 0 to
        /// ItemsLength - 1, and a missing vector gives ItemsLength 0.
        /// </summary>
        public int GetItems(int j) { int o = __offset(8); return o != 0 ? bb.GetInt(__vector(o) + j * 4) : 0; }
        public int ItemsLength { get { int o = __offset(8); return o != 0 ? __vector_len(o) : 0; } }

        public static void StartVehicleItemCollectorData(FlatBufferBuilder builder) { builder.StartObject(3); }
        public static void AddEnabled(FlatBufferBuilder builder, bool enabled) { builder.AddBool(0, enabled, false); }
        public static void AddHealth(FlatBufferBuilder builder, float health) { builder.AddFloat(1, health, -1.0); }
        /// <summary>
        /// itemsOffset must come from CreateItemsVector, called before
        /// StartVehicleItemCollectorData. A VectorOffset is never 0, so the items slot is always
        /// written, even for an empty array.
        /// </summary>
        public static void AddItems(FlatBufferBuilder builder, VectorOffset itemsOffset) { builder.AddOffset(2, itemsOffset.Value, 0); }
        public static VectorOffset CreateItemsVector(FlatBufferBuilder builder, int[] data)
        {
            // Element size and alignment are 4 for ints. With data {7, 9} the loop adds 9 then 7,
            // so GetItems(0) reads back 7 and GetItems(1) reads back 9. data must not be null.
            builder.StartVector(4, data.Length, 4);
            for (int i = data.Length - 1; i >= 0; i--) builder.AddInt(data[i]);
            return builder.EndVector();
        }
        /// <summary>
        /// The items vector stays where it was written earlier in the buffer and is reached through
        /// slot 2 of this table.
        /// </summary>
        public static Offset<VehicleItemCollectorData> EndVehicleItemCollectorData(FlatBufferBuilder builder) { int o = builder.EndObject(); return new Offset<VehicleItemCollectorData>(o); }
    }

    /// <summary>Save table VehicleLiftData {enabled: bool}.</summary>
    public sealed class VehicleLiftData : Table
    {
        public VehicleLiftData __assign(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

        /// <summary>
        /// Single-slot table. With enabled false the table still exists but holds no fields, and
        /// Enabled reads false.
        /// </summary>
        public bool Enabled { get { int o = __offset(4); return o != 0 && bb.Get(o + bb_pos) != 0; } }

        /// <summary>
        /// One slot. The tables from here down share this shape and differ only in type and in the
        /// VehicleData slot they are stored in.
        /// </summary>
        public static void StartVehicleLiftData(FlatBufferBuilder builder) { builder.StartObject(1); }
        public static void AddEnabled(FlatBufferBuilder builder, bool enabled) { builder.AddBool(0, enabled, false); }
        public static Offset<VehicleLiftData> EndVehicleLiftData(FlatBufferBuilder builder) { int o = builder.EndObject(); return new Offset<VehicleLiftData>(o); }
    }

    /// <summary>Save table VehicleHydrantData {enabled: bool}.</summary>
    public sealed class VehicleHydrantData : Table
    {
        public VehicleHydrantData __assign(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

        public bool Enabled { get { int o = __offset(4); return o != 0 && bb.Get(o + bb_pos) != 0; } }

        /// <summary>
        /// A table ended with no fields still yields an offset, so AddHydrant can record the module
        /// in VehicleData while Enabled reads false.
        /// </summary>
        public static void StartVehicleHydrantData(FlatBufferBuilder builder) { builder.StartObject(1); }
        public static void AddEnabled(FlatBufferBuilder builder, bool enabled) { builder.AddBool(0, enabled, false); }
        public static Offset<VehicleHydrantData> EndVehicleHydrantData(FlatBufferBuilder builder) { int o = builder.EndObject(); return new Offset<VehicleHydrantData>(o); }
    }

    /// <summary>Save table VehicleLeashBackData {enabled: bool}.</summary>
    public sealed class VehicleLeashBackData : Table
    {
        public VehicleLeashBackData __assign(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

        /// <summary>
        /// Reads slot 0 of its own table. The back and front leash tables are separate types,
        /// stored in VehicleData slots 9 and 10.
        /// </summary>
        public bool Enabled { get { int o = __offset(4); return o != 0 && bb.Get(o + bb_pos) != 0; } }

        public static void StartVehicleLeashBackData(FlatBufferBuilder builder) { builder.StartObject(1); }
        public static void AddEnabled(FlatBufferBuilder builder, bool enabled) { builder.AddBool(0, enabled, false); }
        public static Offset<VehicleLeashBackData> EndVehicleLeashBackData(FlatBufferBuilder builder) { int o = builder.EndObject(); return new Offset<VehicleLeashBackData>(o); }
    }

    /// <summary>Save table VehicleLeashFrontData {enabled: bool}.</summary>
    public sealed class VehicleLeashFrontData : Table
    {
        public VehicleLeashFrontData __assign(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

        public bool Enabled { get { int o = __offset(4); return o != 0 && bb.Get(o + bb_pos) != 0; } }

        /// <summary>
        /// One slot, like the other leash table. The two are told apart only by their VehicleData
        /// slot.
        /// </summary>
        public static void StartVehicleLeashFrontData(FlatBufferBuilder builder) { builder.StartObject(1); }
        public static void AddEnabled(FlatBufferBuilder builder, bool enabled) { builder.AddBool(0, enabled, false); }
        public static Offset<VehicleLeashFrontData> EndVehicleLeashFrontData(FlatBufferBuilder builder) { int o = builder.EndObject(); return new Offset<VehicleLeashFrontData>(o); }
    }

    /// <summary>Save table VehicleRampData {enabled: bool}.</summary>
    public sealed class VehicleRampData : Table
    {
        public VehicleRampData __assign(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

        /// <summary>
        /// The result is false whether false was written or the field was left out.
        /// </summary>
        public bool Enabled { get { int o = __offset(4); return o != 0 && bb.Get(o + bb_pos) != 0; } }

        public static void StartVehicleRampData(FlatBufferBuilder builder) { builder.StartObject(1); }
        public static void AddEnabled(FlatBufferBuilder builder, bool enabled) { builder.AddBool(0, enabled, false); }
        public static Offset<VehicleRampData> EndVehicleRampData(FlatBufferBuilder builder) { int o = builder.EndObject(); return new Offset<VehicleRampData>(o); }
    }

    /// <summary>Save table VehicleFrontLightData {enabled: bool}.</summary>
    public sealed class VehicleFrontLightData : Table
    {
        public VehicleFrontLightData __assign(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

        /// <summary>
        /// Any non-zero byte counts as true.
        /// </summary>
        public bool Enabled { get { int o = __offset(4); return o != 0 && bb.Get(o + bb_pos) != 0; } }

        public static void StartVehicleFrontLightData(FlatBufferBuilder builder) { builder.StartObject(1); }
        public static void AddEnabled(FlatBufferBuilder builder, bool enabled) { builder.AddBool(0, enabled, false); }
        public static Offset<VehicleFrontLightData> EndVehicleFrontLightData(FlatBufferBuilder builder) { int o = builder.EndObject(); return new Offset<VehicleFrontLightData>(o); }
    }

    /// <summary>Save table VehicleCabinData {enabled: bool}.</summary>
    public sealed class VehicleCabinData : Table
    {
        public VehicleCabinData __assign(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

        public bool Enabled { get { int o = __offset(4); return o != 0 && bb.Get(o + bb_pos) != 0; } }

        public static void StartVehicleCabinData(FlatBufferBuilder builder) { builder.StartObject(1); }
        public static void AddEnabled(FlatBufferBuilder builder, bool enabled) { builder.AddBool(0, enabled, false); }
        public static Offset<VehicleCabinData> EndVehicleCabinData(FlatBufferBuilder builder) { int o = builder.EndObject(); return new Offset<VehicleCabinData>(o); }
    }

    /// <summary>Save table VehicleMotorUpgradeData {enabled: bool}.</summary>
    public sealed class VehicleMotorUpgradeData : Table
    {
        public VehicleMotorUpgradeData __assign(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

        /// <summary>
        /// Read only from the table passed through VehicleData.GetMotorUpgrade in slot 15, separate
        /// from VehicleMotorData.
        /// </summary>
        public bool Enabled { get { int o = __offset(4); return o != 0 && bb.Get(o + bb_pos) != 0; } }

        public static void StartVehicleMotorUpgradeData(FlatBufferBuilder builder) { builder.StartObject(1); }
        public static void AddEnabled(FlatBufferBuilder builder, bool enabled) { builder.AddBool(0, enabled, false); }
        public static Offset<VehicleMotorUpgradeData> EndVehicleMotorUpgradeData(FlatBufferBuilder builder) { int o = builder.EndObject(); return new Offset<VehicleMotorUpgradeData>(o); }
    }

    /// <summary>Save table VehicleRepairStationData {enabled: bool}.</summary>
    public sealed class VehicleRepairStationData : Table
    {
        public VehicleRepairStationData __assign(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

        /// <summary>
        /// This table's VehicleData slot, 16, is the highest of the 17 opened by StartVehicleData.
        /// </summary>
        public bool Enabled { get { int o = __offset(4); return o != 0 && bb.Get(o + bb_pos) != 0; } }

        public static void StartVehicleRepairStationData(FlatBufferBuilder builder) { builder.StartObject(1); }
        public static void AddEnabled(FlatBufferBuilder builder, bool enabled) { builder.AddBool(0, enabled, false); }
        /// <summary>
        /// The returned offset must be produced before StartVehicleData and then passed to
        /// VehicleData.AddRepairStation.
        /// </summary>
        public static Offset<VehicleRepairStationData> EndVehicleRepairStationData(FlatBufferBuilder builder) { int o = builder.EndObject(); return new Offset<VehicleRepairStationData>(o); }
    }
}
