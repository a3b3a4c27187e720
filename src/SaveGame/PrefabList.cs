/*
 * Finds the prefab for a prefab GUID by scanning a serialized array of prefabs in order and
 * comparing each entry's Savable prefab GUID.
 */
using System;
using UnityEngine;

namespace Alvitec.FarLoneSails.SaveGame
{
    /// <summary>The prefabs that savables are re-created from on load, found by the prefab GUID of their Savable.</summary>
    [Serializable]
    public sealed class PrefabList
    {
        [SerializeField] private GameObject[] prefabs;

        public GameObject GetPrefab(string guid)
        {
            if (prefabs == null || string.IsNullOrEmpty(guid))
            {
                return null;
            }

            for (int i = 0; i < prefabs.Length; i++)
            {
                if (prefabs[i] == null)
                {
                    continue;
                }

                Savable savable = prefabs[i].GetComponent<Savable>();
                // The first match wins, so if two prefabs share a GUID the later one is never
                // returned. Entries with no Savable are skipped.
                if (savable != null && savable.GetPrefabGuid() == guid)
                {
                    return prefabs[i];
                }
            }
            return null;
        }
    }
}
