/*
 * Component exposing public methods that forward weather loading, wind speed and wind exposure
 * calls to a given Weather or to the API's weather system.
 */
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    [AddComponentMenu("FarLoneSails/Control/Weather System Control")]
    public sealed class WeatherSystemControl : MonoBehaviour
    {
        public void LoadWeather(Weather weather)
        {
            weather.Load();
        }

        public void SetWindSpeed(float speed)
        {
            API.WeatherSystem.SetWindSpeed(speed);
        }
        
        public void SetIsInside(float insideness)
        {
            API.WeatherSystem.SetWindExposure(insideness);
        }
    }
}
