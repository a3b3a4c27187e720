/*
 * Drives a wheel's splash particles and an optional trail from the current wheel speed.
 * UpdateVelocity remaps the speed into a 0..1 value. A coroutine started by Activate pushes that
 * value to every splash particle and to the trail every 0.2 seconds, until Deactivate stops it or
 * the component is disabled. SetAlpha separately fades the splash alpha over six seconds. Awake
 * stores each splash system's initial configuration before any update runs.
 */
using System.Collections;
using System.Collections.Generic;
using Alvitec.Toolset;
using UnityEngine;

namespace Alvitec.FarLoneSails
{
	public class VehicleMotorWheelParticleSystem : MonoBehaviour
	{
		[SerializeField]
		private bool hideWhenCoverOpen;

		[SerializeField]
		private List<DynamicParticleSystem> splashParticles;

		[SerializeField]
		private Transform trailHook;

		[SerializeField]
		private float maxRPM = 50f;

		[SerializeField]
		private bool clamp = true;

		private VehicleMotorWheelTrail trail;

		private float intensity;

		private float targetAlpha;

		private float startAlpha;

		private float alphaBlendDuration = 6f;

		private float alphaBlendStarted;

		private float normalizedRPM;

		private Coroutine particleUpdateRoutine;

		private YieldInstruction waitForUpdateParticles;

		private void Awake()
		{
			waitForUpdateParticles = new WaitForSeconds(0.2f);
			for (int i = 0; i < splashParticles.Count; i++)
			{
				splashParticles[i].StoreInitialParticleSystemConfiguration();
			}
		}

		public void UpdateVelocity(float velocity)
		{
			intensity = velocity;
			// The vector gives input range 0..maxRPM and output range 0..1. With maxRPM 50, a
			// velocity of 25 gives 0.5, and 75 gives 1 when clamp is true.
			normalizedRPM = Converter.Remap(intensity, new Vector4(0f, maxRPM, 0f, 1f), clamp);
		}

		public void Activate(VehicleMotorWheelTrail tempTrail = null)
		{
			for (int i = 0; i < splashParticles.Count; i++)
			{
				splashParticles[i].particleSystem.Play();
			}
			// The trail is shared from the ground's pool. It is reparented under trailHook and
			// snapped to it so it follows this wheel.
			if (tempTrail != null)
			{
				trail = tempTrail;
				for (int j = 0; j < tempTrail.GetTrailParticle().Count; j++)
				{
					tempTrail.GetTrailParticle()[j].StoreInitialParticleSystemConfiguration();
				}
				tempTrail.StartParticles();
				tempTrail.transform.SetParent(trailHook);
				tempTrail.transform.position = trailHook.position;
				tempTrail.enabled = true;
			}
			// This guard keeps repeated Activate calls from stacking update coroutines.
			if (particleUpdateRoutine == null)
			{
				particleUpdateRoutine = StartCoroutine(UpdateParticles());
			}
		}

		public void Deactivate()
		{
			for (int i = 0; i < splashParticles.Count; i++)
			{
				splashParticles[i].particleSystem.Stop();
			}
			// Clearing the trail stops the update loop from feeding it and lets the next Activate
			// hand over a different one.
			if (trail != null)
			{
				trail.StopParticles();
				trail = null;
			}
			if (particleUpdateRoutine != null)
			{
				StopCoroutine(particleUpdateRoutine);
				particleUpdateRoutine = null;
			}
		}

		private IEnumerator UpdateParticles()
		{
			while (base.enabled)
			{
				for (int i = 0; i < splashParticles.Count; i++)
				{
					splashParticles[i].UpdateParticles(normalizedRPM);
				}
				if (trail != null)
				{
					trail.UpdateParticles(normalizedRPM);
				}
				// The WaitForSeconds is cached in Awake, so no yield object is allocated per tick.
				yield return waitForUpdateParticles;
			}
		}

		private IEnumerator UpdateParticleAlpha()
		{
			while (Time.time <= alphaBlendStarted + alphaBlendDuration)
			{
				for (int i = 0; i < splashParticles.Count; i++)
				{
					// The lerp factor runs from 0 to 1 over alphaBlendDuration. For example, 3 s
					// into a 6 s blend from 1 to 0 gives 0.5.
					splashParticles[i].UpdateParticleAlpha(Mathf.Lerp(startAlpha, targetAlpha, (Time.time - alphaBlendStarted) / alphaBlendDuration));
				}
				yield return waitForUpdateParticles;
			}
		}

		public void SetAlpha(float alpha)
		{
			targetAlpha = alpha;
			alphaBlendStarted = Time.time;
			// The start alpha is read from the first splash entry, so the list must not be empty.
			// Each call starts another blend coroutine. Overlapping blends share these fields, so
			// they follow the newest target and start time.
			startAlpha = splashParticles[0].GetAlpha();
			StartCoroutine(UpdateParticleAlpha());
		}

		public bool GetHideWhenCoverOpen()
		{
			return hideWhenCoverOpen;
		}
	}
}
