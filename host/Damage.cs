// Damage, fire, the hydrant, repair and game over: each module's repair part with its water and repair hitboxes,
// fire attractors, the hydrant's hose and water, the repair station's rope and repair area, a fake station on the ground
// behind the vehicle, and the vehicle's health ending the game, as the game scene wired them.
using System;
using System.Reflection;
using Alvitec.AnimationSystem;
using Alvitec.FarLoneSails;
using Alvitec.RopeSystem;
using Alvitec.Toolset;
using UnityEngine;
using static FarLoneSails.Host.SceneKit;
using R = Alvitec.FarLoneSails.VehicleModuleReference;

namespace FarLoneSails.Host
{
    public static partial class Scenes
    {
        /// <summary>Layer of the modules' water hitboxes: solid only for the hydrant's water (every layer collision ignored).</summary>
        const int WaterHitboxLayer = 17;
        const int RepairLayer = 12, FireLayer = 11;

        static partial void DamageAndRepair(GameObject world)
        {
            // All 32 layers are ignored, the water hitbox layer itself included. This keeps the
            // solid water hitboxes out of rigidbody contacts; particle collision goes by
            // collidesWith instead.
            for (int i = 0; i < 32; i++) Physics.IgnoreLayerCollision(WaterHitboxLayer, i);
            Transform vt = world.transform.Find("Vehicle"), back = vt.Find("Back"), front = vt.Find("Front");
            Vehicle vehicle = vt.GetComponent<Vehicle>();

            // each module's repair part (hitboxes at this world x on its vehicle part); sail and collector keep their repair hitbox
            var places = new (R module, Transform part, float x)[] {
                (R.Motor, front, 1.5f), (R.Sail, front, 3f), (R.Lift, back, -4.5f), (R.Oven, back, -5f), (R.Hydrant, back, -2f),
                (R.LeashBack, back, -5.5f), (R.LeashFront, front, 5.5f), (R.Ramp, back, -5.9f), (R.FrontLight, front, 5.5f),
                (R.Cabine, back, -3f), (R.ItemCollector, back, -5f), (R.MotorUpgrade, front, 4f), (R.RepairStation, front, 2f) };
            foreach (var (r, part, x) in places)
            {
                VehicleModule m = vehicle.GetControls(r);
                // The sail and the collector reuse their own repairHitbox. For every other module
                // this is null, so ModuleRepair builds one.
                Collider own = m is VehicleSail || m is VehicleItemCollector ? (Collider)Get(m, "repairHitbox") : null;
                ModuleRepair(m, r, part, x, own);
            }

            // fire spreads to the modules beside it along the vehicle once it is big (the motor upgrade, off until found, at the end)
            R[] line = { R.Ramp, R.LeashBack, R.ItemCollector, R.Oven, R.Lift, R.Cabine, R.Hydrant, R.Motor, R.RepairStation, R.Sail,
                R.LeashFront, R.FrontLight, R.MotorUpgrade };
            // Starting at 1 links each neighbouring pair both ways. The 13 modules give 12 pairs
            // and 24 attractors, and no module gets more than two.
            for (int i = 1; i < line.Length; i++)
            {
                Attract(vehicle.GetControls(line[i - 1]).GetFire(), line[i]);
                Attract(vehicle.GetControls(line[i]).GetFire(), line[i - 1]);
            }

            // the items' own flames, which ItemFire plays once enough module flames have hit the item
            foreach (Item item in world.GetComponentsInChildren<Item>(true))
                SetField(item, "fire.fireParticle", Obj("Fire", item.transform, 0f, 0f, FireLayer).AddComponent<ParticleSystem>());

            // hydrant: take trigger on the back, water spraying from the hose's holder in the character's hands
            VehicleHydrant hydrant = vehicle.modules.hydrant;
            Carry(hydrant, back, -2f);
            ParticleSystem water = hydrant.waterParticle;
            // Parented to the holder with local pose kept, the spray follows the character's
            // hands.
            water.transform.SetParent((Transform)Get(hydrant.rope, "holder"), false);
            water.gameObject.layer = RepairLayer;
            var main = water.main;
            // With start speed 0 all motion comes from velocity over lifetime. A particle lives
            // for 1 s.
            main.startSpeed = 0f;
            main.startLifetime = 1f;
            var collision = water.collision;
            collision.enabled = true;
            collision.sendCollisionMessages = true;
            // The water collides only with module water hitboxes and items.
            collision.collidesWith = (1 << WaterHitboxLayer) | (1 << ItemLayer);
            var velocity = water.velocityOverLifetime;
            velocity.enabled = true;

            // repair station: take trigger on the front, its repair area in the rope holder's hands
            VehicleRepairStation station = vehicle.modules.repairStation;
            Carry(station, front, 2f);
            Collider area = (Collider)Get(station, "repairCollider");
            HoldArea(area, (Rope)Get(station, "rope"), station);
            Set(station, "modules", vehicle.GetAllControls());

            // a fake station on the ground behind the vehicle: repairs without energy
            GameObject fake = Obj("RepairStationFake", world.transform, -8f, 1f, LeverLayer);
            Trigger(fake);
            var fakeRope = Add<Rope>(Obj("FakeRope", fake.transform, 0f, 0.5f));
            AutoFill(fakeRope.gameObject);
            Collider fakeArea = Hitbox("RepairArea", fake.transform, new Vector3(1f, 1f, 2f), RepairLayer, true);
            // its actors take in the ghost body too, so a character that turned ghost inside is let go when it leaves
            var fakeStation = Add<VehicleRepairStationFake>(fake, "actors", (1 << CharacterLayer) | (1 << GhostLayer), "rope", fakeRope, "repairCollider", fakeArea);
            HoldArea(fakeArea, fakeRope, fakeStation);
            AutoFill(fake);

            // the health event that ends the game, as the scene wired it
            VehicleHealth health = vehicle.GetHealth();
            // Any calculated value of zero or below calls OnHealthEmpty.
            health.AddOnCalcValueListener(v => { if (v <= 0f) health.OnHealthEmpty(); });
        }

        static void ModuleRepair(VehicleModule m, R r, Transform part, float x, Collider repairBox)
        {
            // Subtracting the part's world x gives its local x, which holds only while the part is
            // unrotated and unscaled. For example, with the part at 2, x 5.5 becomes 3.5.
            GameObject go = Obj(r + "Repair", part, x - part.position.x, 1.2f);
            Collider water = Hitbox("WaterHitbox", go.transform, ModuleBox, WaterHitboxLayer, false);
            // A reused module hitbox is moved onto RepairLayer as well, so both kinds meet the
            // same proxy mask.
            repairBox = repairBox ?? Hitbox("RepairHitbox", go.transform, ModuleBox, RepairLayer, true);
            repairBox.gameObject.layer = RepairLayer;
            var repair = Add<VehicleModuleRepair>(go, "moduleReference", r, "hitboxesWater", new[] { water }, "hitboxesRepair", new[] { repairBox });
            // Only RepairLayer contacts reach the repair: the stations' areas and the hydrant's
            // water.
            Add<TriggerProxy>(repairBox.gameObject, "target", repair, "layers", 1 << RepairLayer);
            // Particle hits on the solid water hitbox are handed on to the repair.
            Add<ParticleCollisionForwarder>(water.gameObject, "target", repair);
            GameObject bar = Obj("HealthBar", go.transform, 0f, 1.5f);
            bar.AddComponent<MeshRenderer>();
            SetField(m, "health.bar", Add<VehicleModuleHealthBar>(bar, "bar", Obj("Bar", bar.transform).transform,
                "blinkAnimation", Add<AnimationMaterialColor>(bar)));
            AutoFill(go);
            Flames((ParticleSystem)Get(repair, "fireParticle"));
            Flames((ParticleSystem)Get(repair, "fireBigParticle"));
        }

        /// <summary>
        /// A module's flames on the fire layer: their particle ray (one per physics step) sweeps across the module's box
        /// just above the floor, setting items lying there alight (Item.OnParticleCollision -> ItemFire.OnFireHit).
        /// </summary>
        static void Flames(ParticleSystem ps)
        {
            ps.gameObject.layer = FireLayer;
            // The flames start at x -0.8 and move 1.6 m in their 1 s life. That carries them to
            // +0.8, across the whole 1.6 m box.
            ps.transform.localPosition = new Vector3(-ModuleBox.x / 2f, -0.8f, 0f);   // world y 0.7: an item's middle on the floor
            ps.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);                  // forward along +x
            var main = ps.main;
            main.startSpeed = ModuleBox.x;
            main.startLifetime = 1f;
            var collision = ps.collision;
            collision.enabled = true;
            collision.sendCollisionMessages = true;
            collision.collidesWith = 1 << ItemLayer;
        }

        static void Attract(VehicleModuleFire fire, R to)
        {
            // FireAttractor is a private nested type, so it is reached by reflection. Each call
            // copies the array into one a single element longer.
            Type t = typeof(VehicleModuleFire).GetNestedType("FireAttractor", BindingFlags.NonPublic);
            // A missing attractors array counts as empty.
            var old = (Array)Get(fire, "attractors") ?? Array.CreateInstance(t, 0);
            Array all = Array.CreateInstance(t, old.Length + 1);
            old.CopyTo(all, 0);
            all.SetValue(Set(Activator.CreateInstance(t), "module", to, "attractorLimit", 60f), old.Length);
            SetField(fire, "attractors", all);
        }

        /// <summary>A module's own object moves onto its vehicle part, with the trigger in which the character may take its rope.</summary>
        static void Carry(VehicleModule module, Transform part, float x)
        {
            module.transform.SetParent(part, false);
            // World x is turned into the part's local x as in ModuleRepair, with the same
            // unrotated, unscaled part.
            module.transform.localPosition = new Vector3(x - part.position.x, 1f, 0f);
            module.gameObject.layer = LeverLayer;
            Trigger(module.gameObject);
        }

        static void Trigger(GameObject go)
        {
            var box = go.AddComponent<BoxCollider>();
            // A 2 m cube trigger centred on the object.
            box.size = new Vector3(2f, 2f, 2f);
            box.isTrigger = true;
        }

        /// <summary>The station's repair area sits in its rope's holder (in the hands of the character once planted), off until then.</summary>
        static void HoldArea(Collider area, Rope rope, MonoBehaviour station)
        {
            area.transform.SetParent((Transform)Get(rope, "holder"), false);
            area.transform.localPosition = Vector3.zero;
            area.gameObject.layer = RepairLayer;
            area.enabled = false;
            Add<TriggerProxy>(area.gameObject, "target", station, "layers", 1 << RepairLayer);
        }

        static readonly Vector3 ModuleBox = new Vector3(1.6f, 2.4f, 4f);

        static Collider Hitbox(string name, Transform parent, Vector3 size, int layer, bool trigger)
        {
            var box = Obj(name, parent, 0f, 0f, layer).AddComponent<BoxCollider>();
            box.size = size;
            box.isTrigger = trigger;
            return box;
        }
    }
}
