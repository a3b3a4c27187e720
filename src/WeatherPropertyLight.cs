/*
 * Applies main light intensity and rotation, ambient colours, fog and height fog. It either sets
 * them at once or builds a transition that blends from the values present when Init runs. During a
 * transition, day brightness is first set to an in-between value and then to the chosen one when
 * the transition finishes.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Alvitec.Toolset;

namespace Alvitec.FarLoneSails
{
	[AddComponentMenu("FarLoneSails/Weather/Properties/Weather Property Light")]
	public sealed class WeatherPropertyLight : WeatherProperty
	{
		#region Properties
		[Range(0, 8)]
		[SerializeField] private float mainLightItensity = 1f;
		[Header("Light")]
		[SerializeField] private WeatherDayBrightness dayBrightness;
		[SerializeField] private Vector3 lightRotation;
		[Header("Ambient Colors")]
		[ColorUsage(true, true, 0.0f, 8f, 0.125f, 3f)]
		[SerializeField] private Color skyColor = Color.white;
		[ColorUsage(true, true, 0.0f, 8f, 0.125f, 3f)]
		[SerializeField] private Color equatorColor = Color.white;
		[ColorUsage(true, true, 0.0f, 8f, 0.125f, 3f)]
		[SerializeField] private Color groundColor = Color.white;
		[Header("Fog")]
		[SerializeField] private bool fogEnabled = true;
		[SerializeField] private FogMode fogMode = FogMode.ExponentialSquared;
		[SerializeField] private Color fogColor = Color.gray;
		[SerializeField] private float fogDensity = 0.003f;
		[Header("Height Fog")]
		[SerializeField] private float height = 0f;
		[SerializeField] [Range(0.001f, 10f)] private float heightDensity;
		[SerializeField] private float startDistance = 160f;

		private WeatherLightEngine lightEngine;
		private GlobalFogOptimized globalFog;
		#endregion

		#region Constructor/Destructor
		#endregion

		#region New methods
		#endregion

		#region Methods
		/// <summary>
		/// Keeps the inspector away from Linear fog and from the Reset and Dusk brightness values,
		/// replacing them with ExponentialSquared, Day and Night.
		/// </summary>
		private void OnValidate()
		{
			if (fogMode == FogMode.Linear)
				fogMode = FogMode.ExponentialSquared;

			if (dayBrightness == WeatherDayBrightness.Reset)
				dayBrightness = WeatherDayBrightness.Day;

			if (dayBrightness == WeatherDayBrightness.Dusk)
				dayBrightness = WeatherDayBrightness.Night;
		}
		public override void Init(Weather weather, bool noTransition = false)
		{
			lightEngine = FindObjectOfType<WeatherLightEngine>();
			globalFog = API.CameraEngine.GetGlobalFog();

			// Day passes through Dawn and Night through Dusk. The chosen value is set afterwards,
			// either at once below or in the transition callback.
			if (dayBrightness == WeatherDayBrightness.Day)
			{
				API.WeatherSystem.SetDayBrightness(WeatherDayBrightness.Dawn);
			}

			if (dayBrightness == WeatherDayBrightness.Night)
			{
				API.WeatherSystem.SetDayBrightness(WeatherDayBrightness.Dusk);
			}

			// Fog on or off and fog mode switch at once, even when a transition follows.
			RenderSettings.fog = fogEnabled;
			RenderSettings.fogMode = fogMode;

			if (transitionTimeMin <= 0 || noTransition == true)
			{
				lightEngine.light.intensity = mainLightItensity;
				API.WeatherSystem.SetDayBrightness(dayBrightness);
				lightEngine.transform.localRotation = Quaternion.Euler(lightRotation);

				RenderSettings.ambientSkyColor = skyColor;
				RenderSettings.ambientEquatorColor = equatorColor;
				RenderSettings.ambientGroundColor = groundColor;
				RenderSettings.fogColor = fogColor;
				RenderSettings.fogDensity = fogDensity;

				globalFog.height = height;
				globalFog.heightDensity = heightDensity;
				globalFog.startDistance = startDistance;

				// Height fog is shown only when a non-zero height is set.
				if (height != 0f)
					globalFog.heightFog = true;
				else
					globalFog.heightFog = false;

				if (noTransition == true)
					return;
			}

			// When the time is 0 but a transition was requested, the targets are already applied,
			// so these start values equal the targets and the blend leaves everything unchanged.
			float startLightIntensity = lightEngine.light.intensity;
			Quaternion startLightRotation = lightEngine.transform.localRotation;
			Color startSkyColor = RenderSettings.ambientSkyColor;
			Color startEquatorColor = RenderSettings.ambientEquatorColor;
			Color startGroundColor = RenderSettings.ambientGroundColor;
			Color startFogColor = RenderSettings.fogColor;
			float startFogDensity = RenderSettings.fogDensity;

			float startHeight = globalFog.height;
			float startHeightDensity = globalFog.heightDensity;
			float startStartDistance = globalFog.startDistance;

			// Height fog is forced on during the blend so the height change can be seen. The
			// callback turns it back off when the height ends at 0.
			globalFog.heightFog = true;

			config = new Waiter.Config(weather)
			{
				duration = transitionTimeMin,
				clamp = Waiter.Clamp.AfterEnd,
				action = t =>
				{
					// transitionCurve reshapes progress and defaults to ease-in-out. Every blended
					// value follows the same eased t.
					float _t = transitionCurve.Evaluate(t);

					lightEngine.light.intensity = Mathf.Lerp(startLightIntensity, mainLightItensity, _t);
					lightEngine.transform.localRotation = Quaternion.Lerp(startLightRotation, Quaternion.Euler(lightRotation), _t);
					RenderSettings.ambientSkyColor = Color.Lerp(startSkyColor, skyColor, _t);
					RenderSettings.ambientEquatorColor = Color.Lerp(startEquatorColor, equatorColor, _t);
					RenderSettings.ambientGroundColor = Color.Lerp(startGroundColor, groundColor, _t);
					RenderSettings.fogColor = Color.Lerp(startFogColor, fogColor, _t);
					RenderSettings.fogDensity = Mathf.Lerp(startFogDensity, fogDensity, _t);

					globalFog.height = Mathf.Lerp(startHeight, height, _t);
					globalFog.heightDensity = Mathf.Lerp(startHeightDensity, heightDensity, _t);
					globalFog.startDistance = Mathf.Lerp(startStartDistance, startDistance, _t);
				},
				callback = () =>
				{
					API.WeatherSystem.SetDayBrightness(dayBrightness);

					if (globalFog.height == 0f)
						globalFog.heightFog = false;
				}
			};
		}

		public override void Loop(Weather weather)
		{

		}
		#endregion
	} // end class
} // end namespace
