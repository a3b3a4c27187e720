/*
 * Describes the vehicle part of a save point, reached through SaveData.GetVehicle. It holds the
 * front and back body tables, two flags and one sub-table per module. Writing follows the
 * FlatBuffers order: every child table is built before StartVehicleData, then the fields are added
 * and EndVehicleData is called. The position and rotation structs are the exception and are
 * created inside their open table. Readers return null or false for a field that was never added,
 * so a missing module table can be treated as absent.
 */
using FlatBuffers;

namespace Alvitec.FarLoneSails.SaveGame
{
    /// <summary>Save table VehicleData {front; back; frontCover: bool; cameraFocus: bool; and one table per vehicle module}.</summary>
    public sealed class VehicleData : Table
    {
        public VehicleData __assign(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

        /// <summary>
        /// Slot n sits at vtable offset 4 + 2n. Front is slot 0 at offset 4 and RepairStation is
        /// slot 16 at offset 36, matching the 17 slots opened by StartVehicleData.
        /// </summary>
        public VehicleFrontData GetFront(VehicleFrontData obj) { int o = __offset(4); return o != 0 ? obj.__assign(__indirect(o + bb_pos), bb) : null; }
        public VehicleBackData GetBack(VehicleBackData obj) { int o = __offset(6); return o != 0 ? obj.__assign(__indirect(o + bb_pos), bb) : null; }
        /// <summary>
        /// False equals the default given to AddFrontCover, so it is left out unless the builder
        /// forces defaults, and it reads back as false from the missing slot. True is a non-zero
        /// byte.
        /// </summary>
        public bool FrontCover { get { int o = __offset(8); return o != 0 && bb.Get(o + bb_pos) != 0; } }
        public bool CameraFocus { get { int o = __offset(10); return o != 0 && bb.Get(o + bb_pos) != 0; } }
        public VehicleMotorData GetMotor(VehicleMotorData obj) { int o = __offset(12); return o != 0 ? obj.__assign(__indirect(o + bb_pos), bb) : null; }
        public VehicleSailData GetSail(VehicleSailData obj) { int o = __offset(14); return o != 0 ? obj.__assign(__indirect(o + bb_pos), bb) : null; }
        public VehicleLiftData GetLift(VehicleLiftData obj) { int o = __offset(16); return o != 0 ? obj.__assign(__indirect(o + bb_pos), bb) : null; }
        public VehicleOvenData GetOven(VehicleOvenData obj) { int o = __offset(18); return o != 0 ? obj.__assign(__indirect(o + bb_pos), bb) : null; }
        public VehicleHydrantData GetHydrant(VehicleHydrantData obj) { int o = __offset(20); return o != 0 ? obj.__assign(__indirect(o + bb_pos), bb) : null; }
        public VehicleLeashBackData GetLeashBack(VehicleLeashBackData obj) { int o = __offset(22); return o != 0 ? obj.__assign(__indirect(o + bb_pos), bb) : null; }
        public VehicleLeashFrontData GetLeashFront(VehicleLeashFrontData obj) { int o = __offset(24); return o != 0 ? obj.__assign(__indirect(o + bb_pos), bb) : null; }
        public VehicleRampData GetRamp(VehicleRampData obj) { int o = __offset(26); return o != 0 ? obj.__assign(__indirect(o + bb_pos), bb) : null; }
        public VehicleFrontLightData GetFrontLight(VehicleFrontLightData obj) { int o = __offset(28); return o != 0 ? obj.__assign(__indirect(o + bb_pos), bb) : null; }
        public VehicleCabinData GetCabin(VehicleCabinData obj) { int o = __offset(30); return o != 0 ? obj.__assign(__indirect(o + bb_pos), bb) : null; }
        public VehicleItemCollectorData GetItemCollector(VehicleItemCollectorData obj) { int o = __offset(32); return o != 0 ? obj.__assign(__indirect(o + bb_pos), bb) : null; }
        public VehicleMotorUpgradeData GetMotorUpgrade(VehicleMotorUpgradeData obj) { int o = __offset(34); return o != 0 ? obj.__assign(__indirect(o + bb_pos), bb) : null; }
        public VehicleRepairStationData GetRepairStation(VehicleRepairStationData obj) { int o = __offset(36); return o != 0 ? obj.__assign(__indirect(o + bb_pos), bb) : null; }

        /// <summary>
        /// The count must cover the highest slot index used below, which is 16. A new field should
        /// take the next free slot and raise this count, because reusing or reordering slots would
        /// make files written before the change read the wrong fields.
        /// </summary>
        public static void StartVehicleData(FlatBufferBuilder builder) { builder.StartObject(17); }
        /// <summary>
        /// frontOffset must come from a VehicleFrontData ended before StartVehicleData, since the
        /// builder does not allow one object to be built while another is open.
        /// </summary>
        public static void AddFront(FlatBufferBuilder builder, Offset<VehicleFrontData> frontOffset) { builder.AddOffset(0, frontOffset.Value, 0); }
        public static void AddBack(FlatBufferBuilder builder, Offset<VehicleBackData> backOffset) { builder.AddOffset(1, backOffset.Value, 0); }
        public static void AddFrontCover(FlatBufferBuilder builder, bool frontCover) { builder.AddBool(2, frontCover, false); }
        public static void AddCameraFocus(FlatBufferBuilder builder, bool cameraFocus) { builder.AddBool(3, cameraFocus, false); }
        public static void AddMotor(FlatBufferBuilder builder, Offset<VehicleMotorData> motorOffset) { builder.AddOffset(4, motorOffset.Value, 0); }
        public static void AddSail(FlatBufferBuilder builder, Offset<VehicleSailData> sailOffset) { builder.AddOffset(5, sailOffset.Value, 0); }
        public static void AddLift(FlatBufferBuilder builder, Offset<VehicleLiftData> liftOffset) { builder.AddOffset(6, liftOffset.Value, 0); }
        public static void AddOven(FlatBufferBuilder builder, Offset<VehicleOvenData> ovenOffset) { builder.AddOffset(7, ovenOffset.Value, 0); }
        public static void AddHydrant(FlatBufferBuilder builder, Offset<VehicleHydrantData> hydrantOffset) { builder.AddOffset(8, hydrantOffset.Value, 0); }
        public static void AddLeashBack(FlatBufferBuilder builder, Offset<VehicleLeashBackData> leashBackOffset) { builder.AddOffset(9, leashBackOffset.Value, 0); }
        public static void AddLeashFront(FlatBufferBuilder builder, Offset<VehicleLeashFrontData> leashFrontOffset) { builder.AddOffset(10, leashFrontOffset.Value, 0); }
        public static void AddRamp(FlatBufferBuilder builder, Offset<VehicleRampData> rampOffset) { builder.AddOffset(11, rampOffset.Value, 0); }
        public static void AddFrontLight(FlatBufferBuilder builder, Offset<VehicleFrontLightData> frontLightOffset) { builder.AddOffset(12, frontLightOffset.Value, 0); }
        public static void AddCabin(FlatBufferBuilder builder, Offset<VehicleCabinData> cabinOffset) { builder.AddOffset(13, cabinOffset.Value, 0); }
        public static void AddItemCollector(FlatBufferBuilder builder, Offset<VehicleItemCollectorData> itemCollectorOffset) { builder.AddOffset(14, itemCollectorOffset.Value, 0); }
        public static void AddMotorUpgrade(FlatBufferBuilder builder, Offset<VehicleMotorUpgradeData> motorUpgradeOffset) { builder.AddOffset(15, motorUpgradeOffset.Value, 0); }
        public static void AddRepairStation(FlatBufferBuilder builder, Offset<VehicleRepairStationData> repairStationOffset) { builder.AddOffset(16, repairStationOffset.Value, 0); }
        /// <summary>
        /// Returns the table's offset, which only has meaning in this builder and is passed to
        /// SaveData.AddVehicle before the root table is ended.
        /// </summary>
        public static Offset<VehicleData> EndVehicleData(FlatBufferBuilder builder) { int o = builder.EndObject(); return new Offset<VehicleData>(o); }
    }

    /// <summary>Save table VehicleFrontData {pos: Vec3; rot: Quat}.</summary>
    public sealed class VehicleFrontData : Table
    {
        public VehicleFrontData __assign(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

        /// <summary>
        /// Structs are stored inline, so the offset o + bb_pos is used directly, with no __indirect
        /// as a table field needs. obj is reused and must be non-null when the field is present.
        /// </summary>
        public Vec3 GetPos(Vec3 obj) { int o = __offset(4); return o != 0 ? obj.__assign(o + bb_pos, bb) : null; }
        public Quat GetRot(Quat obj) { int o = __offset(6); return o != 0 ? obj.__assign(o + bb_pos, bb) : null; }

        /// <summary>
        /// Between StartVehicleFrontData and EndVehicleFrontData, call Vec3.CreateVec3 immediately
        /// followed by AddPos, then Quat.CreateQuat immediately followed by AddRot. AddStruct only
        /// accepts a struct written just before it.
        /// </summary>
        public static void StartVehicleFrontData(FlatBufferBuilder builder) { builder.StartObject(2); }
        /// <summary>
        /// A written struct's offset is never 0, so the default check never skips it and slot 0 is
        /// always recorded.
        /// </summary>
        public static void AddPos(FlatBufferBuilder builder, Offset<Vec3> posOffset) { builder.AddStruct(0, posOffset.Value, 0); }
        public static void AddRot(FlatBufferBuilder builder, Offset<Quat> rotOffset) { builder.AddStruct(1, rotOffset.Value, 0); }
        public static Offset<VehicleFrontData> EndVehicleFrontData(FlatBufferBuilder builder) { int o = builder.EndObject(); return new Offset<VehicleFrontData>(o); }
    }

    /// <summary>Save table VehicleBackData {pos: Vec3; rot: Quat; brokeApart: bool}.</summary>
    public sealed class VehicleBackData : Table
    {
        public VehicleBackData __assign(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

        /// <summary>
        /// Pos and Rot use slots 0 and 1 as in VehicleFrontData. The extra BrokeApart flag takes
        /// slot 2 at vtable offset 8.
        /// </summary>
        public Vec3 GetPos(Vec3 obj) { int o = __offset(4); return o != 0 ? obj.__assign(o + bb_pos, bb) : null; }
        public Quat GetRot(Quat obj) { int o = __offset(6); return o != 0 ? obj.__assign(o + bb_pos, bb) : null; }
        /// <summary>
        /// An absent field reads as false. When BrokeApart is false, nothing is stored in slot 2.
        /// </summary>
        public bool BrokeApart { get { int o = __offset(8); return o != 0 && bb.Get(o + bb_pos) != 0; } }

        /// <summary>
        /// Three slots: pos, rot, then the flag. The structs must still be created immediately
        /// before their Add calls.
        /// </summary>
        public static void StartVehicleBackData(FlatBufferBuilder builder) { builder.StartObject(3); }
        public static void AddPos(FlatBufferBuilder builder, Offset<Vec3> posOffset) { builder.AddStruct(0, posOffset.Value, 0); }
        public static void AddRot(FlatBufferBuilder builder, Offset<Quat> rotOffset) { builder.AddStruct(1, rotOffset.Value, 0); }
        public static void AddBrokeApart(FlatBufferBuilder builder, bool brokeApart) { builder.AddBool(2, brokeApart, false); }
        public static Offset<VehicleBackData> EndVehicleBackData(FlatBufferBuilder builder) { int o = builder.EndObject(); return new Offset<VehicleBackData>(o); }
    }
}
