/*
 * Sets the scene background's sprite and parallax texture at once. It then sets colour and fade at
 * once or builds a transition that eases them over transitionTimeMin seconds.
 */
using UnityEngine;
using Alvitec.Toolset;

namespace Alvitec.FarLoneSails
{
	[AddComponentMenu("FarLoneSails/Weather/Properties/Weather Property Background")]
	public sealed class WeatherPropertyBackground : WeatherProperty
	{
		#region Properties
		public Sprite sprite;
		public Texture textureParallax;
		public Color color = Color.white;
		#endregion
		private void OnValidate()
		{
		}
		public override void Init(Weather weather, bool noTransition = false)
		{
			WeatherBackgroundEngine bg = FindObjectOfType<WeatherBackgroundEngine>();
			bg.SetBackgroundSprite(sprite);
			bg.SetParallaxTexture(textureParallax);
			
			// With a time of 0 and a transition requested, colour and fade are set here, but a
			// zero-length config is still built below.
			if (transitionTimeMin <= 0 || noTransition == true)
			{
				bg.SetColor(color);
				bg.SetFade(1f);

				if (noTransition == true)
					return;
			}

			Color startColor = bg.GetColor();

			config = new Waiter.Config(weather)
			{
				duration = transitionTimeMin,
				clamp = Waiter.Clamp.OnEnd,
				action = t =>
				{
					// The start colour is taken when Init runs. Fade always rises from 0 to 1, so
					// the background fades in on every transition.
					bg.SetColor(Color.Lerp(startColor, color, transitionCurve.Evaluate(t)));
					bg.SetFade(Mathf.Lerp(0f, 1f, transitionCurve.Evaluate(t)));
					return;
				}
			};
		}
		public override void Loop(Weather weather)
		{
		}
	}
}
