/*
 * Computes the vehicle's overall health as a sum over slots, each pairing a module with a weight.
 * A coroutine started in Start recomputes the value every updateFrequency seconds while the
 * component is enabled, and reports it to onCalcValue listeners. Each active slot's weight is
 * rescaled against the weight sum of the active modules before module health is added. The class
 * also runs the game-over sequence once when health is empty.
 */
using System;
using Alvitec.Toolset;
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    [Serializable]
    public sealed class VehicleHealth : MonoBehaviour
    {
        [Serializable]
        public class Slot
        {
            public VehicleModule module;
            /// <summary>
            /// Weight of this module in the overall value; each slot's module must be assigned,
            /// since ActiveModules and CalcValue call it without a null check.
            /// </summary>
            [Range(0, 100)] public float percentage;
        }

        public delegate void OnCalcValue  (float value);

        private event OnCalcValue           onCalcValue;                // Triggers after every update of the health value


        [ShowOnly]
        [SerializeField]         
        private float                       value;                      // Overall health value
        [SerializeField]
        private VehicleHealth.Slot[]                 slots;

        [SerializeField]
        private float                       updateFrequency      = 1F;  // How often should the heath value be updated?

        /// <summary>
        /// Reused by every ActiveModules call: index 0 holds the weight sum of active modules, and
        /// index 1 the sum of all weights.
        /// </summary>
        private float[]                     _activeModuleInfo   = new float[2];
        private YieldInstruction            yieldLoop;

        private Coroutine                   updateRoutine;

        private Coroutine onHealthEmptyRoutine;

        private bool                        gameOverFlag;

        #region Activity methods

        // Iitializing processes
        private void Start()
        {
            SetUpdateLoop(true);
        }

        #endregion

        #region Main methods

        // Calculating how many sections of the vehicles are in use
        private float[] ActiveModules()
        {
            _activeModuleInfo[0] = 0;
            _activeModuleInfo[1] = 0;

            for (int i = 0; i < slots.Length; i++)
            {
                if (slots[i].module.IsActive())
                {
                    _activeModuleInfo[0] += slots[i].percentage;
                }

                _activeModuleInfo[1] += slots[i].percentage;
            }

            return _activeModuleInfo;
        }

        // Loop of updating the health value
        private System.Collections.IEnumerator UpdateValue()
        {      
            // The wait is created only once, so changing updateFrequency after the first run does
            // not change the interval.
            if (yieldLoop == null)
            {
                yieldLoop = new WaitForSeconds(updateFrequency);
            }

            // The loop ends once the component is disabled; clearing updateRoutine then lets
            // SetUpdateLoop(true) start a new one.
            while (enabled)
            {
                SetValue(CalcValue());

                if(onCalcValue != null)
                {
                    onCalcValue(GetValue());
                }

                yield return yieldLoop;
            }

            updateRoutine = null;
        }
        #endregion

        #region Value methods

        // Value setter
        private void SetValue(float amount)
        {
            value = amount;
        }

        // Value getter
        public float GetValue()
        {
            return value;
        }

        // Calcualting the overall value, based on all modules
        private float CalcValue()
        {
            float result = 0F;

            float[] acivationInfo = ActiveModules();

            float activeModules = acivationInfo[0];
            float maxModuleAmount = acivationInfo[1];

            for (int i = 0; i < slots.Length; i++)
            {
                if (slots[i].module.IsActive())
                {
                    float health = slots[i].module.GetHealth().GetValue();

                    // Each active slot's weight is remapped from the range 0 to the active weight
                    // sum onto 0 to the full weight sum, with clamping on. For example, with
                    // weights 40 and 60 and only the first active, the ranges are 0–40 and 0–100.
                    float percentage = Converter.Remap(slots[i].percentage, 0, activeModules, 0, maxModuleAmount, true);

                    // Module health is read on a 0–100 scale and remapped onto 0 to the slot's
                    // rescaled weight without clamping, and the results are summed.
                    result += Converter.Remap(health, 0, 100, 0, percentage, false);
                }
            }

            return result;
        }

        #endregion

        #region Loop methods

        // Scheduled updates
        public void SetUpdateLoop(bool state)
        {
            // Starting is ignored while a routine is running, and stopping is ignored while none
            // is.
            if (state == true)
            {
                if (updateRoutine == null)
                {
                    updateRoutine = StartCoroutine(UpdateValue());
                }
            }
            else
            {
                if (updateRoutine != null)
                {
                    StopCoroutine(updateRoutine);
                    updateRoutine = null;
                }
            }
        }

        // Ok state triggers
        public void OnHealthOk()
        {
        }
        public void OnHealthDamaged()
        {
        }

        public void OnHealthCritical()
        {
        }

        public void OnHealthEmpty()
        {
            // Repeat calls while the sequence runs are ignored.
            if(onHealthEmptyRoutine == null)
            {  
                onHealthEmptyRoutine = StartCoroutine(IOnHealthEmpty());
            }          
        }


        private System.Collections.IEnumerator IOnHealthEmpty()
        {
            // Waits for the death screen's game-over routine, then loads the latest save point and
            // allows the sequence to run again.
            yield return API.UIManager.GetDeathScreen().GameOver();


            API.SaveManager.LoadLatestSavePoint();
            onHealthEmptyRoutine = null;
        }

        public void SetGameOverFlag()
        {
            // Nothing in this class clears the flag once it is set.
            gameOverFlag = true;
        }


        public bool HasGameOverFlag()
        {
            return gameOverFlag;
        }
        #endregion

        #region Listeners
        public void AddOnCalcValueListener(OnCalcValue method)
        {
            onCalcValue += method;
        }

        public void RemoveOnCalcValueListener(OnCalcValue method)
        {
            onCalcValue -= method;
        }
        #endregion

    }
}
