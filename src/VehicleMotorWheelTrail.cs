/*
 * Groups a wheel trail's particle systems and trail renderers, and starts, stops and feeds them a
 * speed value on request. With keepHeight set, it pins its world Y to the height recorded in Awake
 * every physics step, so it does not follow the wheel vertically after being parented to it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alvitec.FarLoneSails
{
	public class VehicleMotorWheelTrail : MonoBehaviour
	{
		[SerializeField]
		private List<DynamicParticleSystem> trailParticles;

		[SerializeField]
		private List<TrailRenderer> trails;

		[SerializeField]
		private bool keepHeight;

		private float startY;

		private void Awake()
		{
			// This is recorded once. Later reparenting or moving does not change it.
			startY = base.transform.position.y;
		}

		public List<DynamicParticleSystem> GetTrailParticle()
		{
			return trailParticles;
		}

		public List<TrailRenderer> getTrailRenderer()
		{
			return trails;
		}

		public void StartParticles()
		{
			for (int i = 0; i < trailParticles.Count; i++)
			{
				trailParticles[i].particleSystem.Play();
			}
		}

		public void StopParticles()
		{
			for (int i = 0; i < trailParticles.Count; i++)
			{
				trailParticles[i].particleSystem.Stop();
			}
		}

		public void UpdateParticles(float rpm)
		{
			for (int i = 0; i < trailParticles.Count; i++)
			{
				trailParticles[i].UpdateParticles(rpm);
			}
		}

		private void FixedUpdate()
		{
			if (keepHeight)
			{
				Vector3 position = base.transform.position;
				position.y = startY;
				base.transform.position = position;
			}
		}
	}
}
