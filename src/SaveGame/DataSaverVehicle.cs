/*
 * Saves and restores the two-part vehicle. That covers the position and rotation of the front and
 * back, whether the back broke apart, the front cover and camera focus, and each module's enabled
 * flag. Where a module has them, it also covers health, energy, wheel damage and held item IDs.
 * GetBuffer builds one child table per module through the Build methods, then the VehicleData
 * table that references them. Load teleports both halves with physics frozen and toggles the
 * simple modules at once. It hands the modules with health to a coroutine on the caller's
 * MonoBehaviour, which sets them across several fixed updates.
 */
using UnityEngine;
using FlatBuffers;
using Alvitec.Toolset;

namespace Alvitec.FarLoneSails.SaveGame
{
    public sealed class DataSaverVehicle : DataSaver
    {
        /// <summary>
        /// Offsets of the child tables, held between building them and adding them to VehicleData.
        /// </summary>
        private Offset<VehicleFrontData> front;
        private Offset<VehicleBackData> back;
        private Offset<VehicleMotorData> motor;
        private Offset<VehicleSailData> sail;
        private Offset<VehicleLiftData> lift;
        private Offset<VehicleOvenData> oven;
        private Offset<VehicleHydrantData> hydrant;
        private Offset<VehicleLeashBackData> leashBack;
        private Offset<VehicleLeashFrontData> leashFront;
        private Offset<VehicleRampData> ramp;
        private Offset<VehicleFrontLightData> frontLight;
        private Offset<VehicleCabinData> cabin;
        private Offset<VehicleItemCollectorData> itemCollector;
        private Offset<VehicleMotorUpgradeData> motorUpgrade;
        private Offset<VehicleRepairStationData> repairStation;
        private VectorOffset _itemCollectorItems;
        
        private Vehicle vehicle;

        /// <summary>
        /// Reusable accessors that the GetX calls fill in place while loading; the same instances
        /// serve every Load.
        /// </summary>
        private Vec3 _pos = new Vec3();
        private Quat _rot = new Quat();

        private VehicleFrontData _front = new VehicleFrontData();
        private VehicleBackData _back = new VehicleBackData();
        private VehicleMotorData _motor = new VehicleMotorData();
        private VehicleSailData _sail = new VehicleSailData();
        private VehicleLiftData _lift = new VehicleLiftData();
        private VehicleOvenData _oven = new VehicleOvenData();
        private VehicleHydrantData _hydrant = new VehicleHydrantData();
        private VehicleLeashBackData _leashBack = new VehicleLeashBackData();
        private VehicleLeashFrontData _leashFront = new VehicleLeashFrontData();
        private VehicleRampData _ramp = new VehicleRampData();
        private VehicleFrontLightData _frontLight = new VehicleFrontLightData();
        private VehicleCabinData _cabin = new VehicleCabinData();
        private VehicleItemCollectorData _itemCollector = new VehicleItemCollectorData();
        private VehicleMotorUpgradeData _motorUpgrade = new VehicleMotorUpgradeData();
        private VehicleRepairStationData _repairStation = new VehicleRepairStationData();

        /// <summary>
        /// FlatBuffers cannot build a table while another is open, so every child table is finished
        /// before StartVehicleData. Moving a Build call after it would make the builder throw.
        /// </summary>
        public Offset<VehicleData> GetBuffer(FlatBufferBuilder fbb)
        {
            front = BuildFront(fbb);
            back = BuildBack(fbb);
            motor = BuildMotor(fbb);
            sail = BuildSail(fbb);
            lift = BuildLift(fbb);
            oven = BuildOven(fbb);
            hydrant = BuildHydrant(fbb);
            leashBack = BuildLeashBack(fbb);
            leashFront = BuildLeashFront(fbb);
            ramp = BuildRamp(fbb);
            frontLight = BuildFrontLight(fbb);
            cabin = BuildCabin(fbb);
            itemCollector = BuildItemCollector(fbb);
            motorUpgrade = BuildMotorUpgrade(fbb);
            repairStation = BuildRepairStationData(fbb);

            VehicleData.StartVehicleData(fbb);
            VehicleData.AddFront(fbb, front);
            VehicleData.AddBack(fbb, back);
            // Front cover and camera focus are plain booleans stored directly on VehicleData.
            VehicleData.AddFrontCover(fbb, API.Vehicle.IsFrontCoverActive());
            VehicleData.AddCameraFocus(fbb, API.CameraEngine.IsVehiclePivotActive());
            VehicleData.AddMotor(fbb, motor);
            VehicleData.AddSail(fbb, sail);
            VehicleData.AddLift(fbb, lift);
            VehicleData.AddOven(fbb, oven);
            VehicleData.AddHydrant(fbb, hydrant);
            VehicleData.AddLeashBack(fbb, leashBack);
            VehicleData.AddLeashFront(fbb, leashFront);
            VehicleData.AddRamp(fbb, ramp);
            VehicleData.AddFrontLight(fbb, frontLight);
            VehicleData.AddCabin(fbb, cabin);
            VehicleData.AddItemCollector(fbb, itemCollector);
            VehicleData.AddMotorUpgrade(fbb, motorUpgrade);
            VehicleData.AddRepairStation(fbb, repairStation);

            // Returns the table's offset without finishing the buffer.
            return VehicleData.EndVehicleData(fbb);
        }

        /// <summary>
        /// callingRoot only hosts the coroutines. The data accessor must stay readable until
        /// SetModuleValues reads its last module, three fixed updates after Load returns.
        /// </summary>
        public void Load(VehicleData data, MonoBehaviour callingRoot)
        {
            vehicle = API.Vehicle;

            // Both halves are frozen and their velocity reset before teleporting, so no previous
            // motion carries into the loaded pose.
            vehicle.GetFront().FreezePhysics(true);
            vehicle.GetFront().ResetVelocity();
            vehicle.GetBack().FreezePhysics(true);
            vehicle.GetBack().ResetVelocity();
            
            Vector3 vec;

            bool brokeApart = false;

            // Front and back share _pos and _rot, so each pair must be read and used before the
            // next GetFront/GetBack overwrites it.
            data.GetFront(_front);
            _front.GetPos(_pos);
            _front.GetRot(_rot);
            vec = FBVec3(_pos);
            // Only x and y of the saved position are used, and both halves are placed at z = 0.
            vec.z = 0f;
            vehicle.GetFront().Teleport(vec, FBQuat(_rot));

            data.GetBack(_back);
            _back.GetPos(_pos);
            _back.GetRot(_rot);
            // Kept until the end of Load, where it decides which halves are unfrozen.
            brokeApart = _back.BrokeApart;
            vec = FBVec3(_pos);
            vec.z = 0f;
            vehicle.GetBack().Teleport(vec, FBQuat(_rot));

            // True restores the vehicle pivot as the camera target, and false clears it.
            if (data.CameraFocus){
                API.CameraEngine.SetVehiclePivot(API.Vehicle.GetPivot());
            }else{
                API.CameraEngine.SetVehiclePivot(null);
            }

            // Modules without health are toggled right away from their Enabled flags.
            data.GetLift(_lift);
            vehicle.modules.lift.SetActive(_lift.Enabled);

            data.GetHydrant(_hydrant);
            vehicle.modules.hydrant.SetActive(_hydrant.Enabled);

            data.GetLeashBack(_leashBack);
            vehicle.modules.leashBack.SetActive(_leashBack.Enabled);

            data.GetLeashFront(_leashFront);
            vehicle.modules.leashFront.SetActive(_leashFront.Enabled);

            data.GetRamp(_ramp);
            vehicle.modules.ramp.SetActive(_ramp.Enabled);

            data.GetFrontLight(_frontLight);
            vehicle.modules.frontLight.SetActive(_frontLight.Enabled);            

            data.GetCabin(_cabin);
            vehicle.modules.cabin.SetActive(_cabin.Enabled);

            // StartCoroutine runs SetModuleValues up to its first yield immediately, so the motor
            // is enabled before the lines below run, and the rest follows on later fixed updates.
            // The coroutine stops if callingRoot's GameObject is deactivated or destroyed.
            callingRoot.StartCoroutine(SetModuleValues(vehicle, data));

            data.GetMotorUpgrade(_motorUpgrade);
            // Motor upgrade and repair station are toggled after the motor is enabled but before
            // the oven, sail and item collector.
            vehicle.modules.motorUpgrade.SetActive(_motorUpgrade.Enabled);
            data.GetRepairStation(_repairStation);
            vehicle.modules.repairStation.SetActive(_repairStation.Enabled);

            // A vehicle that broke apart keeps both halves frozen for now and lets
            // BreakApartVehicle release the front later. Otherwise both halves are released
            // immediately.
            if (brokeApart)
            {
                callingRoot.StartCoroutine(BreakApartVehicle(vehicle));
            }
            else
            {
                vehicle.GetFront().FreezePhysics(false);
                vehicle.GetBack().FreezePhysics(false);
            }
        }

        /// <summary>
        /// Restores the modules with health in a fixed order: motor, oven, sail, item collector.
        /// Each is enabled, then one fixed update passes before its health is set. In total, four
        /// fixed updates plus one second pass before items are placed.
        /// </summary>
        System.Collections.IEnumerator SetModuleValues(Vehicle vehicle, VehicleData data)
        {
            data.GetMotor(_motor);
            vehicle.modules.motor.SetActive(_motor.Enabled);

            yield return Waiter.waitForFixedUpdate;

            // A saved health of exactly -1 leaves the module's health unchanged; any other value
            // is applied.
            if (_motor.Health != -1f)
            {
                vehicle.modules.motor.GetHealth().SetValue(_motor.Health, true);
            }
            // A saved energy of exactly 0 is replaced by 15; for example, 0 loads as 15 and 7.5
            // loads as 7.5.
            vehicle.modules.motor.GetEnergy().SetValue(_motor.Energy == 0 ? 15f : _motor.Energy);

            if (_motor.BrokenWheels)
            {
                // Wheel damage is reapplied by damaging the front wheels when the saved flag is
                // set.
                vehicle.modules.motor.GetWheels().DamageFrontWheels();
            }

            data.GetOven(_oven);
            vehicle.modules.oven.SetActive(_oven.Enabled);

            yield return Waiter.waitForFixedUpdate;

            if (_oven.Health != -1f)
            {
                vehicle.modules.oven.GetHealth().SetValue(_oven.Health, true);
            }

            data.GetSail(_sail);
            vehicle.modules.sail.SetActive(_sail.Enabled);

            yield return Waiter.waitForFixedUpdate;
            
            if (_sail.Health != -1f)
            {
                vehicle.modules.sail.GetHealth().SetValue(_sail.Health, true);
            }

            data.GetItemCollector(_itemCollector);
            vehicle.modules.itemCollector.SetActive(_itemCollector.Enabled);

            yield return Waiter.waitForFixedUpdate;
            
            if (_itemCollector.Health != -1f)
            {
                vehicle.modules.itemCollector.GetHealth().SetValue(_itemCollector.Health, true);
            }

            // The item IDs are copied out of the buffer into an array before the one-second wait.
            int[] items = new int[_itemCollector.ItemsLength];
            for (int i = 0; i < _itemCollector.ItemsLength; i++)
            {
                items[i] = _itemCollector.GetItems(i);
            }

            yield return Waiter.waitFor1Second;

            // Items are placed last, one second after the collector's health is set.
            vehicle.modules.itemCollector.PlaceSavedItems(items);
            
        }

        /// <summary>
        /// Starts the break-apart on the back, then waits three seconds before releasing the
        /// front's physics. The back's freeze is not lifted here.
        /// </summary>
        System.Collections.IEnumerator BreakApartVehicle(Vehicle vehicle)
        {
            vehicle.GetBack().BreakApart();

            yield return Waiter.waitFor3Second;

            vehicle.GetFront().FreezePhysics(false);
            
        }

        /// <summary>
        /// Each Build method reads live state from API.Vehicle and returns one finished child
        /// table.
        /// </summary>
        public Offset<VehicleFrontData> BuildFront(FlatBufferBuilder fbb)
        {
            VehicleFrontData.StartVehicleFrontData(fbb);
            // Position and rotation are inline structs, so these calls must stay between Start and
            // End.
            VehicleFrontData.AddPos(fbb, FBVec3(fbb, API.Vehicle.GetFront().transform.position));
            VehicleFrontData.AddRot(fbb, FBQuat(fbb, API.Vehicle.GetFront().transform.rotation));
            return VehicleFrontData.EndVehicleFrontData(fbb);
        }

        public Offset<VehicleBackData> BuildBack(FlatBufferBuilder fbb)
        {
            VehicleBackData.StartVehicleBackData(fbb);
            VehicleBackData.AddPos(fbb, FBVec3(fbb, API.Vehicle.GetBack().transform.position));
            VehicleBackData.AddRot(fbb, FBQuat(fbb, API.Vehicle.GetBack().transform.rotation));
            // Records whether the back half has broken apart, which Load replays through
            // BreakApartVehicle.
            VehicleBackData.AddBrokeApart(fbb, API.Vehicle.GetBack().BrokeApart());
            return VehicleBackData.EndVehicleBackData(fbb);
        }

        public Offset<VehicleMotorData> BuildMotor(FlatBufferBuilder fbb)
        {
            VehicleMotorData.StartVehicleMotorData(fbb);
            VehicleMotorData.AddEnabled(fbb, API.Vehicle.modules.motor.IsActive());
            VehicleMotorData.AddHealth(fbb, API.Vehicle.modules.motor.GetHealth().GetValue());
            VehicleMotorData.AddDistance(fbb, API.Vehicle.modules.motor.GetTacho().GetDistance());
            VehicleMotorData.AddEnergy(fbb, API.Vehicle.modules.motor.GetEnergy().GetValue());
            VehicleMotorData.AddBrokenWheels(fbb, API.Vehicle.modules.motor.GetWheels().AreWheelsDamaged());
            return VehicleMotorData.EndVehicleMotorData(fbb);
        }

        public Offset<VehicleSailData> BuildSail(FlatBufferBuilder fbb)
        {
            VehicleSailData.StartVehicleSailData(fbb);
            VehicleSailData.AddEnabled(fbb, API.Vehicle.modules.sail.IsActive());
            VehicleSailData.AddHealth(fbb, API.Vehicle.modules.sail.GetHealth().GetValue());
            return VehicleSailData.EndVehicleSailData(fbb);
        }

        /// <summary>
        /// Modules without health save only their enabled flag.
        /// </summary>
        public Offset<VehicleLiftData> BuildLift(FlatBufferBuilder fbb)
        {
            VehicleLiftData.StartVehicleLiftData(fbb);
            VehicleLiftData.AddEnabled(fbb, API.Vehicle.modules.lift.IsActive());
            return VehicleLiftData.EndVehicleLiftData(fbb);
        }

        public Offset<VehicleOvenData> BuildOven(FlatBufferBuilder fbb)
        {
            VehicleOvenData.StartVehicleOvenData(fbb);
            VehicleOvenData.AddEnabled(fbb, API.Vehicle.modules.oven.IsActive());
            VehicleOvenData.AddHealth(fbb, API.Vehicle.modules.oven.GetHealth().GetValue());
            return VehicleOvenData.EndVehicleOvenData(fbb);
        }

        public Offset<VehicleHydrantData> BuildHydrant(FlatBufferBuilder fbb)
        {
            VehicleHydrantData.StartVehicleHydrantData(fbb);
            VehicleHydrantData.AddEnabled(fbb, API.Vehicle.modules.hydrant.IsActive());
            return VehicleHydrantData.EndVehicleHydrantData(fbb);
        }

        public Offset<VehicleLeashBackData> BuildLeashBack(FlatBufferBuilder fbb)
        {
            VehicleLeashBackData.StartVehicleLeashBackData(fbb);
            VehicleLeashBackData.AddEnabled(fbb, API.Vehicle.modules.leashBack.IsActive());
            return VehicleLeashBackData.EndVehicleLeashBackData(fbb);
        }

        public Offset<VehicleLeashFrontData> BuildLeashFront(FlatBufferBuilder fbb)
        {
            VehicleLeashFrontData.StartVehicleLeashFrontData(fbb);
            VehicleLeashFrontData.AddEnabled(fbb, API.Vehicle.modules.leashFront.IsActive());
            return VehicleLeashFrontData.EndVehicleLeashFrontData(fbb);
        }

        public Offset<VehicleRampData> BuildRamp(FlatBufferBuilder fbb)
        {
            VehicleRampData.StartVehicleRampData(fbb);
            VehicleRampData.AddEnabled(fbb, API.Vehicle.modules.ramp.IsActive());
            return VehicleRampData.EndVehicleRampData(fbb);
        }

        public Offset<VehicleFrontLightData> BuildFrontLight(FlatBufferBuilder fbb)
        {
            VehicleFrontLightData.StartVehicleFrontLightData(fbb);
            VehicleFrontLightData.AddEnabled(fbb, API.Vehicle.modules.frontLight.IsActive());
            return VehicleFrontLightData.EndVehicleFrontLightData(fbb);
        }

        public Offset<VehicleCabinData> BuildCabin(FlatBufferBuilder fbb)
        {
            VehicleCabinData.StartVehicleCabinData(fbb);
            VehicleCabinData.AddEnabled(fbb, API.Vehicle.modules.cabin.IsActive());
            return VehicleCabinData.EndVehicleCabinData(fbb);
        }

        public Offset<VehicleItemCollectorData> BuildItemCollector(FlatBufferBuilder fbb)
        {
            // The item vector must be created before StartVehicleItemCollectorData, because no
            // vector can be built while a table is open.
            int[] items = API.Vehicle.modules.itemCollector.GetInstanceIdsOfLoadedItems();
            _itemCollectorItems = VehicleItemCollectorData.CreateItemsVector(fbb, items);

            VehicleItemCollectorData.StartVehicleItemCollectorData(fbb);
            VehicleItemCollectorData.AddEnabled(fbb, API.Vehicle.modules.itemCollector.IsActive());
            VehicleItemCollectorData.AddHealth(fbb, API.Vehicle.modules.itemCollector.GetHealth().GetValue());
            VehicleItemCollectorData.AddItems(fbb, _itemCollectorItems);
            return VehicleItemCollectorData.EndVehicleItemCollectorData(fbb);
        }

        public Offset<VehicleMotorUpgradeData> BuildMotorUpgrade(FlatBufferBuilder fbb)
        {
            VehicleMotorUpgradeData.StartVehicleMotorUpgradeData(fbb);
            VehicleMotorUpgradeData.AddEnabled(fbb, API.Vehicle.modules.motorUpgrade.IsActive());
            return VehicleMotorUpgradeData.EndVehicleMotorUpgradeData(fbb);
        }

        public Offset<VehicleRepairStationData> BuildRepairStationData(FlatBufferBuilder fbb)
        {
            VehicleRepairStationData.StartVehicleRepairStationData(fbb);
            VehicleRepairStationData.AddEnabled(fbb, API.Vehicle.modules.repairStation.IsActive());
            return VehicleRepairStationData.EndVehicleRepairStationData(fbb);
        }
    }
}
