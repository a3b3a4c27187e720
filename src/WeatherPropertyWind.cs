/*
 * Wind setting for a weather. Init picks a target wind, either random between forceMin and
 * forceMax or forceMin alone when forceMax is 0. It then applies the target at once or builds an
 * inherited Waiter config that lerps from the current wind along transitionCurve. Loop starts a
 * noise coroutine on the weather that re-lerps toward initWind plus or minus noise over noiseTime.
 * The noise coroutine reuses that same config.
 */
using Alvitec.Toolset;
using System.Collections;
using UnityEngine;

namespace Alvitec.FarLoneSails
{
	[AddComponentMenu("FarLoneSails/Weather/Properties/Weather Property Wind")]
	public sealed class WeatherPropertyWind : WeatherProperty
	{
		[Range(-10f, 10f)]
		public float forceMin;
		[Range(-10f, 10f)]
		public float forceMax;
		[Range(0, 10f)]
		public float noise;
		public TransitionFrequency noiseSampling;
		public float noiseTime = 0.5f;
		public AnimationCurve noiseCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

		Coroutine noiseLoop;

		float initWind;
		float _startWind;
		float _targetWind;

		void OnValidate()
		{
			// A forceMax of 0 means no range is used, so only a nonzero max below the min is
			// corrected.
			if(forceMax != 0f && forceMax < forceMin)
			{
				EditorWarning("forceMax", "if a range is used, forceMax has to be higher than forceMin", "m'kay!", this);
				forceMax = forceMin;
			}
			// && binds tighter than ||, so noise is cleared when either condition holds together
			// with noise above 0.
			if(noise > 0f && loopFrequency != LoopFrequency.Seconds || noise > 0f && waitForSeconds < noiseTime)
			{
				EditorWarning("noise", "noise can only be when LoopFrequency is set to Seconds and waitForSeconds are higher than noiseTime!", "m'kay!", this);
				noise = 0f;
			}
		}

		public override void Init(Weather weather, bool noTransition = false)
		{
			_startWind = API.WeatherSystem.GetWindSpeed();

			if (forceMax != 0f)
			{
				_targetWind = UnityEngine.Random.Range(forceMin, forceMax);
			}
			else
			{
				_targetWind = forceMin;
			}

			// The chosen target becomes the base that noise later varies around.
			initWind = _targetWind;

			// A zero transition time sets the wind directly but still builds the config below.
			// Only noTransition skips the config.
			if(transitionTimeMin <= 0f || noTransition )
			{
				API.WeatherSystem.SetWindSpeed(_targetWind);
				if(noTransition)
				 return;
			}


			config = new Waiter.Config(weather)
			{
				duration = transitionTimeMin,
				clamp = Alvitec.Toolset.Waiter.Clamp.OnEnd,
				action = (t) =>
				 {
					 API.WeatherSystem.SetWindSpeed(Mathf.Lerp(_startWind, _targetWind, transitionCurve.Evaluate(t)));
				 }
			};
		}

		public override void Loop(Weather weather)
		{
			// The null check allows one noise run at a time; the coroutine clears noiseLoop when
			// it finishes.
			if(noiseLoop == null && noise > 0f)
			{
				noiseLoop = weather.StartCoroutine(ProcessNoise(weather));
			}
		}

		IEnumerator ProcessNoise(Weather weather)
		{
			_startWind = API.WeatherSystem.GetWindSpeed();
			// With initWind 4 and noise 1, the target is drawn from 3 to 5, starting from whatever
			// the wind currently is.
			_targetWind = initWind + UnityEngine.Random.Range(-noise, noise);

			// This overwrites the duration and action of the config Init built, so later runs of
			// config use noiseTime and noiseCurve.
			config.duration = noiseTime; 
			config.action = (t) =>
			{
				API.WeatherSystem.SetWindSpeed(Mathf.Lerp(_startWind, _targetWind, noiseCurve.Evaluate(t)));
			};

			// A noiseSampling value outside these three cases skips the lerp but still clears
			// noiseLoop.
			switch (noiseSampling)
			{
				case TransitionFrequency.FPS:
					yield return Waiter.Loop(Waiter.Mode.WaitForFPS, config);
					break;
				case TransitionFrequency.FixedUpdate:
					yield return Waiter.Loop(Waiter.Mode.WaitForFixedUpdate, config);
					break;
				case TransitionFrequency.Update:
					yield return Waiter.Loop(Waiter.Mode.WaitForUpdate, config);
					break;
			}

			noiseLoop = null;

			yield return null;
		}
	}
}
