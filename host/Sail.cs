// The sail module: sail parts on a mast, the sail lever (walk LEFT into it on the back floor, x -4.4), damage states, scene-event parts.
using Alvitec.FarLoneSails;
using UnityEngine;
using static FarLoneSails.Host.SceneKit;

namespace FarLoneSails.Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Fills the sail module's serialized fields with parts built under the vehicle's back.
        /// </summary>
        static partial void Sail(GameObject world)
        {
            // Inactive objects are searched too. Without a Vehicle, the next line throws.
            Vehicle vehicle = world.GetComponentInChildren<Vehicle>(true);
            VehicleSail sail = vehicle.modules.sail;
            Transform back = vehicle.GetBack().transform;

            // The lever (world x -4.4): a low solid box (0.5 m, jump over it to the back end); its handle slides 1 m to the left
            // while the character pushes left into it. It hooks at the end and lets go when the character is 4.5 m from the pivot.
            GameObject lever = Box("SailLever", back, -4.4f + 3f, 0.4f, 0.3f, 0.5f, LeverLayer);
            // The actor mask has only the character's layer bit set, so only the character can
            // push the handle.
            var button = Add<VehicleSailButtonForce>(lever, "actors", 1 << CharacterLayer, "direction", TriggerPosition.Right,
                "trigger", Obj("Handle", lever.transform), "triggerEndPos", new Vector3(-1f, 0f, 0f), "openTriggerTolerance", 0.1f,
                "speedMappingIn", new Vector4(0f, 10f, 1f, 2f), "speedMappingOut", new Vector4(-10f, 10f, 2f, 1f),
                "backCooldown", 1f, "maxCharacterDistanceOnHook", 4.5f, "distanceCheckFrequency", 0.5f);

            // Two sails on a mast above the lever: big sail with cloth, small sail hanging beside its root
            Transform mast = Obj("Mast", back, -1.4f, 3f).transform;
            // Returns name/value pairs for Set. SmallRoot and Small both sit 1 m above Big as
            // siblings, so Small is not a child of SmallRoot.
            object[] Side(string name, float x)
            {
                Transform big = Obj(name + "Big", mast, x, 0f).transform;
                Transform smallRoot = Obj(name + "SmallRoot", big, 0f, 1f).transform;
                Transform small = Obj(name + "Small", big, 0f, 1f).transform;
                // Each side gets its own two Cloth components and one Animator, all on new
                // objects.
                return new object[] { "big", big, "bigCloth", Add<Cloth>(big.gameObject), "small", small, "smallRoot", smallRoot,
                    "smallCloth", Add<Cloth>(small.gameObject), "animator", Add<Animator>(big.gameObject) };
            }
            // Get returns the sail's nested left/right object, and Set fills its fields. The two
            // sides sit 0.3 m either side of the mast.
            Set(Get(sail, "left"), Side("Left", -0.3f));
            Set(Get(sail, "right"), Side("Right", 0.3f));

            // Head wind at -1 and below hurts the pushed sail slowly; at -6 and below hard, and a full push breaks it
            Set(sail, "buttonSail", button, "checkRepairHitboxFrequency", 2f,
                "setting.dampingMapping", new Vector4(0f, 10f, 0.5f, 0.1f), "setting.zRandomForceMapping", new Vector4(0f, 10f, 0f, 5f),
                "setting.damagedSpeedMultiplier", 0.6f,
                "lowDamageState.windSpeed", -1f, "lowDamageState.damageValueButton", new Vector2(0.1f, 1f), "lowDamageState.damageFactor", 8f,
                "highDamageState.windSpeed", -6f, "highDamageState.damageValueButton", new Vector2(0.5f, 1f), "highDamageState.damageFactor", 30f,
                "highDamageState.brokenValueButton", 1f);

            // What scene events call: BlockSail (VehicleControl), the by-pass force (VehicleSailEvents), the automatic push
            GameObject events = Obj("SailEvents", sail.transform);
            // Left with its defaults. It is there only as the target scene events call.
            Add<VehicleControl>(events);
            Add<VehicleSailEvents>(events, "floatMultiplier", 1f, "vectorMultiplier", Vector3.right);
            Add<VehicleSailAutomaticForce>(events, "minSpeed", 0.3f);
        }
    }
}
