/*
 * Holds the current weather, the wind speed and the day brightness. It pushes the wind magnitude
 * and the exposure into FMOD event parameters. On start, and after a save game finishes loading,
 * it casts a ray in -x from the vehicle's back part. The nearest weather zone hit is loaded
 * without a transition. SetWeather unloads the previously loaded weather before a new one becomes
 * current.
 */
using Alvitec.FarLoneSails.SaveGame;
using Alvitec.Toolset;
using UnityEngine;
using System.Collections;
using UnityEngine.Rendering;

namespace Alvitec.FarLoneSails
{
	[AddComponentMenu("FarLoneSails/Weather/Weather System")]
	public sealed class WeatherSystem : MonoBehaviour
	{
        public OnWeatherDayBrightnessChange onWeatherDayBrightnessChange;

        [Header("Settings")]
        [Range(-10f, 10f)]
        [SerializeField]
        float wind;
        [SerializeField]
        WeatherDayBrightness dayBrightness;

        [Header("Rferences")]
        [SerializeField]
        Weather current;
        [SerializeField]
        FmodEventParameter parWindForce;
        [SerializeField]
        FmodEventParameter parWindExposure;
        [HideInInspector,SerializeField]
        float oldWind;

        [SerializeField]
		float findWeatherDistance = 2500f;
		[SerializeField]
		bool findWeatherOnStart = true;

		LayerMask weatherLayer;
		
		void OnDestroy()
		{
			if (API.SaveManager != null)
				API.SaveManager.RemoveOnLoadSaveGameListener(OnPostLoading);
		}

		void OnPostLoading(SaveManager.EventType type)
		{
			if (type == SaveManager.EventType.PostLoading)
			{
				FindLastWeather(API.Vehicle.GetBack().transform.position);
			}
		}

		void Awake()
		{
			// Registered here and removed in OnDestroy, so the handler does not outlive this
			// component.
			API.SaveManager.AddOnLoadSaveGameListener(OnPostLoading);
		}

		void Start()
		{
			weatherLayer = API.Settings.GetLayerConfig().weather.Mask;

			if (findWeatherOnStart)
				API.WeatherSystem.FindLastWeather(API.Vehicle.GetBack().transform.position);

			// The wind from the inspector is applied after a 1 second delay.
			StartCoroutine(SetWindWithDelay());
		}

		IEnumerator SetWindWithDelay()
		{
			yield return new WaitForSeconds(1f);
			SetWindSpeed(wind);
		}

		void OnValidate()
		{
			if (oldWind != wind)
			{
				oldWind = wind;
				SetWindSpeed(wind);
			}
		}

		public void SetWeather(Weather weather)
		{
			//unload old
			if (current != null)
			{
				// Only a weather in the Loaded state is unloaded. Outside play mode current is
				// never replaced.
				if (current.state == WeatherState.Loaded)
				{
					current.Unload();
				}
			}

			//Load new
			if (Application.isPlaying)
			{
				current = weather;
			}
		}
		
		public void SetWindExposure(float insideness)
		{
			parWindExposure.SetAndUpdateParameter(insideness);
		}

		public void Clear()
		{
		}

		public float GetWindSpeed()
		{
			return wind;
		}

		public void SetWindSpeed(float speed)
		{
			wind = speed;
			UpdateSoundEvent();

		}

		/// <summary>
		/// Raycast buffer; only the first 10 hits are considered.
		/// </summary>
		RaycastHit[] hits = new RaycastHit[10];
		Ray lastWeatherRay = new Ray();
		Weather weather;

		public void UpdateSoundEvent()
		{
			if (!Application.isPlaying)
				return;

			// Only the magnitude reaches the sound, so winds of -3 and 3 sound the same.
			parWindForce.SetAndUpdateParameter(Mathf.Abs(wind));

			if (!parWindForce.GetSource().IsPlaying())
                    parWindForce.GetSource().Play();
        }

        public int GetWindSpeedInt()
        {
            // Rounds half up: 2.5 gives 3 and -2.5 gives -2.
            return Mathf.FloorToInt(GetWindSpeed() + 0.5f);
        }

        public Weather GetCurrentWeahter()
        {
            return current;
        }

        public WeatherDayBrightness GetDayBrightness()
        {
            return dayBrightness;
        }

        public void SetDayBrightness(WeatherDayBrightness state)
        {
	        if (dayBrightness != state)
	        {
		        dayBrightness = state;
		        // The event fires only on an actual change of brightness.
		        if (onWeatherDayBrightnessChange != null)
		        {
			        onWeatherDayBrightnessChange.Invoke(state);
		        }
	        }
        }

		public void FindLastWeather(Vector3 searchPos)
		{
			// The ray starts at a fixed height of 5 and runs toward -x for findWeatherDistance.
			searchPos.y = 5f;
			lastWeatherRay.origin = searchPos;
			lastWeatherRay.direction = Vector3.left;
			DebugDraw.DrawMarker(lastWeatherRay.origin, 5f, Color.red, 10f, true);
			Debug.DrawRay(lastWeatherRay.origin, lastWeatherRay.direction * findWeatherDistance, Color.red, 10f);

			if (!Application.isPlaying)
			{
				// The layer mask from Start is missing in edit mode, so it is fetched here.
				weatherLayer = API.Settings.GetLayerConfig().weather.Mask;
			}


			int hitCount = Physics.RaycastNonAlloc(lastWeatherRay, hits, findWeatherDistance, weatherLayer, QueryTriggerInteraction.Collide);
			// RaycastNonAlloc returns hits in no guaranteed order, so they are sorted before the
			// nearest one is chosen.
			ArrayTool.SortByDistance(hits, hitCount);

			for (int i = 0; i < hitCount; i++)
			{
				// The Weather component is looked up on the collider's parent, not on the collider
				// itself.
				weather = hits[i].collider.transform.parent.GetComponent<Weather>();

				if(weather != null)
				{
					// Loads the nearest matching weather without a transition. Load does nothing
					// if that weather is not Unloaded.
					weather.Load(true);
					break;
				}
			}

		}
	}
}
