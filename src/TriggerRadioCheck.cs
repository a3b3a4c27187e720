/*
 * Activates the serialized spawn radio only when the scene holds no other ItemRadio.
 * FindObjectsOfType skips inactive objects by default, so an inactive spawnRadio is not in the
 * list itself.
 */
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    public class TriggerRadioCheck : MonoBehaviour
    {
        [SerializeField] ItemRadio spawnRadio;
        ItemRadio[] radios;

        public void CheckRadio()
        {
            bool radioIsChanged = false;
            radios = FindObjectsOfType<ItemRadio>();
            for (int i = 0; i < radios.Length; i++)
            {
                if (radios[i] != spawnRadio)
                {
                    radioIsChanged = true;
                }
            }
            if (!radioIsChanged)
            {
                spawnRadio.gameObject.SetActive(true);
            }
        }
    }
}
