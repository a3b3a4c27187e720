/*
 * Refreshes the vehicle stats UI five times a second. It waits for the vehicle to report ready,
 * caches the weather system and the motor, then writes wind speed, day brightness, health, steam
 * and speed into texts and fill bars. Numeric labels come from prebuilt string tables indexed by
 * clamped integers.
 */
using Alvitec.Toolset;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Alvitec.FarLoneSails
{
    /// <summary>
    /// Handles the stats UI for the vehicle.
    /// THis includes health indication, speed indication, and weather conditions.
    /// </summary>
    public sealed class UIVehicleStats : MonoBehaviour
    {
        #region Variables
        [SerializeField] private Image weatherIndicatorPositive = default;
        [SerializeField] private Image weatherIndicatorNegative = default;
        [SerializeField] private Text weatherWindSpeed = default;
        [SerializeField] private Text weatherDayBrightness = default;
        [SerializeField] private Image vehicleHealth = default;
        [SerializeField] private Image motorSteam = default;
        [SerializeField] private Text motorSpeed = default;

        private WeatherSystem weather;
        private string[] dayBrightnessStates;
        private VehicleMotor motor;
        private float windSpeed;
        #endregion

        private void Start()
        {
            // Enum names come back in value order, so indexing by the enum's int value picks the
            // right name only while its values run 0, 1, 2 and so on without gaps.
            this.dayBrightnessStates = System.Enum.GetNames(typeof(WeatherDayBrightness));
            StartCoroutine(UpdateBars());
        }

        /// <summary>
        /// Updates the states every 0.2 seconds.
        /// </summary>
        /// <returns></returns>
        private IEnumerator UpdateBars()
        {
            YieldInstruction waiter = new WaitForSeconds(0.2f);

            while (!API.Vehicle.IsReady())
            {
                yield return waiter;
            }

            weather = API.WeatherSystem;
            motor = API.Vehicle.modules.motor;

            while (enabled)
            {
                // Clamping to -10..10 and adding 10 gives table indices 0..20, so a wind of -3
                // reads entry 7.
                this.weatherWindSpeed.text = StringTool.stringsFromMinus10To10[Mathf.Clamp(weather.GetWindSpeedInt(), -10, 10) + 10];
                this.weatherDayBrightness.text = dayBrightnessStates[((int)weather.GetDayBrightness())];

                windSpeed = weather.GetWindSpeed();

                // A wind of 4 fills the positive bar to 0.4 and empties the negative one; -5 fills
                // the negative bar to 0.5; zero falls into the else branch and empties both.
                if (windSpeed > 0)
                {
                    this.weatherIndicatorPositive.fillAmount = windSpeed / 10f;
                    this.weatherIndicatorNegative.fillAmount = 0f;
                }
                else
                {
                    this.weatherIndicatorNegative.fillAmount = (windSpeed * -1f) / 10f;
                    this.weatherIndicatorPositive.fillAmount = 0f;
                }

                // Health and steam are on a 0–100 scale, so a value of 75 fills the bar to 0.75.
                this.vehicleHealth.fillAmount = API.Vehicle.GetHealth().GetValue() / 100f;
                this.motorSteam.fillAmount = motor.GetSteam().GetValue() / 100f;
                this.motorSpeed.text = StringTool.stringsFrom00To200[Mathf.Clamp(motor.GetSpeedInt(), 0, 200)];
                yield return waiter;
            }
        }
    }
}
