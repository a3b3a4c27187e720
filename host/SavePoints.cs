// Saving: a save point a short drive from the start, savable fuel items and the save manager's prefab list.
using System.Linq;
using Alvitec.FarLoneSails;
using Alvitec.FarLoneSails.SaveGame;
using Alvitec.Toolset;
using UnityEngine;
using static FarLoneSails.Host.SceneKit;

namespace FarLoneSails.Host
{
    public static partial class Scenes
    {
        /// <summary>Prefab GUID of the fuel item (re-created from the prefab list on load).</summary>
        public const string FuelItemGuid = "fuel-item";

        /// <summary>
        /// "SavePoint" (trigger x 13..15, the vehicle's front reaches it after ~8 m: onEnterVehicle -> API.SaveManager.SaveGame),
        /// ItemSaver on ItemInside (prefab GUID, re-created on load) and ItemOutside (save id, matched on load),
        /// the prefab list (templates under the inactive "Prefabs"), the saving screen and the wake-up after loading.
        /// </summary>
        static partial void SavePoints(GameObject world)
        {
            Transform w = world.transform;
            // Centered at 14 and 2 m wide, so the trigger spans x 13..15.
            GameObject point = Box("SavePoint", w, 14f, 1f, 2f, 2f, GroundLayer, true);
            // Only colliders on the floor layer reach the trigger.
            Add<TriggerProxy>(point, "layers", 1 << FloorLayer);
            // triggerOnce: the game is saved on the first entry only.
            On(Add<TriggerVehicle>(point, "triggerOnce", true), "onEnterVehicle", () => API.SaveManager.SaveGame());

            // Savable items: the fuel inside is a prefab instance (burned items come back), the one outside a scene object
            Item[] items = world.GetComponentsInChildren<Item>(true);
            // First throws InvalidOperationException when no item has that name. Inactive items
            // are searched too.
            Add<ItemSaver>(items.First(i => i.name == "ItemInside").gameObject, "prefabGuid", FuelItemGuid);
            Add<ItemSaver>(items.First(i => i.name == "ItemOutside").gameObject, "saveId", "ItemOutside");
            GameObject prefabs = Obj("Prefabs", w);
            // The template fuel sits under an inactive parent, so it never takes part in the
            // scene. It shares FuelItemGuid with ItemInside.
            prefabs.SetActive(false);
            GameObject fuel = FuelItem(prefabs.transform, "FuelItem", 0f, 0f).gameObject;
            Add<ItemSaver>(fuel, "prefabGuid", FuelItemGuid);

            // The saving screen (faded in while the save point is written when the saving image is on)
            GameObject screen = Obj("SaveScreen", w);
            var save = Object.FindObjectOfType<SaveManager>();
            Set(save, "prefabList.prefabs", new[] { fuel }, "saveScreen", Add<UIScreenSave>(screen, "saveBackground", Add<CanvasGroup>(screen),
                "timeFadeIn", 0.2f, "showMinimumTime", 0.2f, "timeFadeOut", 0.2f));
            // Starts fully transparent until the saving screen fades it in.
            screen.GetComponent<CanvasGroup>().alpha = 0f;

            // After loading the character wakes up in the cabin (the vehicle's post-loading event)
            Vehicle vehicle = world.GetComponentInChildren<Vehicle>(true);
            // Inactive objects are searched too.
            On(vehicle, "onPostLoading", world.GetComponentInChildren<CharacterControl>(true).WakeUpAfterLoading);
        }
    }
}
