/*
 * A weather zone that loads at most once from the Unloaded state. Loading registers it with the
 * weather system, which unloads the previously loaded weather, then triggers each non-null
 * property and fires onLoad. Unloading stops the coroutines its properties started on it and moves
 * it to Idle or Unloaded. In edit mode the state stays Unloaded, so Load can be run repeatedly
 * there.
 */
using UnityEngine;

using UnityEngine.Events;
using Alvitec.Toolset;

namespace Alvitec.FarLoneSails
{
	[AddComponentMenu("FarLoneSails/Weather/Weather")]
	public sealed class Weather : MonoBehaviour
	{
		public WeatherState state = WeatherState.Unloaded;
		public bool unloadToIdle;
		public WeatherProperty[] properties;
        public UnityEvent onLoad;
        public UnityEvent onUnLoad;

		void OnValidate()
		{
			// Warns in the editor when two entries in properties count as duplicates.
			if(ArrayTool.HasDuplicates(properties))
			{
				WeatherProperty.EditorWarning("Weather Properties", "There two weather properties with the same type!", "m'kay, i will fix it!", this);
			}
		}

		public void Start() 
		{

        }

		public void Load()
		{
			Load(false);
		}

		public void Load(bool noTransition)
		{
			if (enabled && state == WeatherState.Unloaded)
			{
				API.WeatherSystem.SetWeather(this);

                for (int i = 0; i < properties.Length; i++)
                {
                    if(properties[i] != null)
						properties[i].Trigger(this, noTransition);
                }

                onLoad.Invoke();

				// Outside play mode the state is left Unloaded, so a later Load call is not
				// blocked by the guard above.
				if(Application.isPlaying)
					state = WeatherState.Loaded;
			}

        }

		public void Unload()
		{
			// Properties such as the wind property start their coroutines on this component, so
			// stopping them here ends their transitions.
			StopAllCoroutines();

			onUnLoad.Invoke();

			// Idle differs from Unloaded, so Load's guard rejects an Idle weather.
			if(unloadToIdle)
			{
				state = WeatherState.Idle;
			}else
				state = WeatherState.Unloaded;
		}




    }
}
