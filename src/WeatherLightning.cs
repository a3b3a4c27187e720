/*
 * Plays a lightning strike at most once. The strike starts after one second when activateOnStart
 * is set, or immediately when a rigidbody enters the proxy trigger. Two coroutines then run side
 * by side. One briefly swaps the scene background and light intensity and then puts back the
 * values it saved. The other shows the arc, raises onLightningHit, shakes the camera, hides the
 * arc and applies the damages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Alvitec.Toolset;

namespace Alvitec.FarLoneSails
{
	[AddComponentMenu("FarLoneSails/Weather/Effects/Weather Lightning")]
	public sealed class WeatherLightning : MonoBehaviour, ITriggerProxyRigidbodyTarget
	{
		#region Properties

		#region Inspector
		public bool activateOnStart;
		[Header("Background")]
		public float bgTime = 0.1f;
		public float bgDelay;
		public Color bgColor = Color.white;
		public Sprite bgSprite;
		[Header("Lightning")]
		public float lightningTime = 0.2f;
		public float lightningDelay = 0.05f;
		[Range(0, 8)]
		public float lightIntensity = 8f;
		public WeatherLightningEffect lightningEffect;
		public CameraShakeSettings cameraShake;
		public VehicleModuleDamage[] damages;

		public UnityEvent onLightningHit;
		#endregion

		#region Private definition
		#endregion

		#region Public definition
		#endregion

		#region Internal definition
		#endregion

		#region Constants
		#endregion

		#region Hidden
		/// <summary>
		/// Filled by the first ChangeBackground and ChangeLight calls of a flash, and written back
		/// when the flash ends.
		/// </summary>
		Sprite bgSpriteOld;
		Color bgColorOld;
		float lightIntensityOld;
		WeatherBackgroundEngine bgEngine;
		Light lightEngine;
		bool isDone;
		#endregion
		#endregion
		private void Start()
		{
			if (activateOnStart)
				StartLightning(1f);
		}
		public void OnRigidbodyEnterProxy(Rigidbody rigidbody)
		{
			StartLightning();
		}
		public void OnRigidbodyExitProxy(Rigidbody rigidbody) { }
		private void ApplyDamages()
		{
			for (int i = 0; i < damages.Length; i++)
			{
				damages[i].ApplyDamage();
			}
		}
		private void StartLightning(float delay = 0f)
		{
			// StartCoroutine runs Lightning up to its first yield right away. isDone is therefore
			// already true for any later call, even during the delay.
			if (isDone == false)
				StartCoroutine(Lightning(delay));
		}
		private IEnumerator Lightning(float delay = 0f)
		{
			isDone = true;
			if (delay > 0)
				yield return new WaitForSeconds(delay);

			StartCoroutine(BgChange());
			StartCoroutine(LightningEffect());
		}
		IEnumerator BgChange()
		{
			if (bgDelay > 0f)
				yield return new WaitForSeconds(bgDelay);

			ChangeBackground(bgSprite, bgColor, 1, true);
			ChangeLight(lightIntensity, true);

			// The flash stays on screen for bgTime seconds, counted after bgDelay.
			yield return new WaitForSeconds(bgTime);

			ChangeBackground(bgSpriteOld, bgColorOld, 1, false);
			ChangeLight(lightIntensityOld, false);
		}
		IEnumerator LightningEffect()
		{
			if (lightningDelay > 0f)
				yield return new WaitForSeconds(lightningDelay);

			lightningEffect.SetActive(true);
			onLightningHit.Invoke();
			cameraShake.Apply();
			yield return new WaitForSeconds(lightningTime);
			lightningEffect.SetActive(false);
			
			// Damages are applied lightningDelay + lightningTime seconds after the strike begins,
			// once the arc is hidden.
			ApplyDamages();
		}
		private void ChangeBackground(Sprite sprite, Color color, float fade, bool saveOldProperties = false)
		{
			// The first WeatherBackgroundEngine found in the scene is cached for later calls.
			if (bgEngine == null)
				bgEngine = FindObjectOfType<WeatherBackgroundEngine>();

			if (saveOldProperties == true)
			{
				bgSpriteOld = bgEngine.GetBackgroundSprite();
				bgColorOld = bgEngine.GetColor();
			}

			bgEngine.SetBackgroundSprite(sprite);
			bgEngine.SetColor(color);
			bgEngine.SetFade(fade);
		}
		private void ChangeLight(float intensity, bool saveOldProperties = false)
		{
			if (lightEngine == null)
				lightEngine = FindObjectOfType<WeatherLightEngine>().GetComponent<Light>();

			if (saveOldProperties == true)
			{
				lightIntensityOld = lightEngine.intensity;
			}

			lightEngine.intensity = intensity;
		}
	}
}
