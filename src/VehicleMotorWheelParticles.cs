/*
 * Chooses which wheel particle set plays for the ground under the wheel. SetSubsoil stops the old
 * set, returns this wheel's trail to the previous ground's pool, and activates the pairing
 * matching the new ground type. It hands that pairing the trail for this wheel type when the
 * ground has trails. The cover-open flag suppresses sets marked hide-when-cover-open, and
 * PauseCurrentParticle and RestartCurrentParticle stop or resume them. UpdateRPM forwards the
 * wheel speed to the active set.
 */
using System;
using UnityEngine;

namespace Alvitec.FarLoneSails
{
	public class VehicleMotorWheelParticles : MonoBehaviour
	{
		/// <summary>
		/// An inspector pairing of a ground type with the particle set that plays on it.
		/// </summary>
		[Serializable]
		private sealed class GroundParticleType
		{
			[SerializeField]
			private GroundTypeVehicle groundType;

			[SerializeField]
			private VehicleMotorWheelParticleSystem particleSystem;

			public GroundParticleType(GroundTypeVehicle groundType, VehicleMotorWheelParticleSystem particleSystem)
			{
				this.groundType = groundType;
				this.particleSystem = particleSystem;
			}

			public GroundTypeVehicle GetGroundType()
			{
				return groundType;
			}

			public VehicleMotorWheelParticleSystem GetParticleSystems()
			{
				return particleSystem;
			}
		}

		[SerializeField]
		private WheelType wheelType;

		private GroundSurfaceSettings groundSettings;

		[SerializeField]
		private GroundParticleType[] groundTypePairings;

		[SerializeField]
		private ParticleColorChanger preLandcruiserWreckageParticleColorChange;

		private VehicleMotorWheelParticleSystem currentActiveParticles;

		private bool coverOpen;

		public void SetSubsoil(GroundSurfaceSettings soil)
		{
			// This is a reference comparison. Passing the same settings object again does nothing,
			// so particles are not restarted.
			if (groundSettings != soil)
			{
				if (currentActiveParticles != null)
				{
					currentActiveParticles.Deactivate();
					currentActiveParticles = null;
					// groundSettings is still the previous surface here, so the trail goes back to
					// the old pool. It is non-null whenever particles were active, because it is
					// assigned before any activation.
					if (groundSettings.GetTrails() != null)
					{
						groundSettings.GetTrails().GetWheelTrail(wheelType).transform.SetParent(groundSettings.GetTrails().GetTrailPoolTransform());
					}
				}
				groundSettings = soil;
				// There is no break in this loop. Every matching pairing is handled, and the last
				// match decides currentActiveParticles, which can end up null.
				for (int i = 0; i < groundTypePairings.Length; i++)
				{
					if (groundTypePairings[i].GetGroundType() != soil.GetGroundType())
					{
						continue;
					}
					currentActiveParticles = groundTypePairings[i].GetParticleSystems();
					if (currentActiveParticles == null)
					{
						continue;
					}
					if (groundSettings.GetTrails() != null)
					{
						// A hidden set stays current without playing, so RestartCurrentParticle
						// can start it later.
						if (!currentActiveParticles.GetHideWhenCoverOpen() || !coverOpen)
						{
							VehicleMotorWheelTrail wheelTrail = groundSettings.GetTrails().GetWheelTrail(wheelType);
							currentActiveParticles.Activate(wheelTrail);
						}
					}
					else
					{
						currentActiveParticles.Activate(null);
					}
				}
			}
		}

		public void UpdateRPM(float rpm)
		{
			if (currentActiveParticles != null)
			{
				currentActiveParticles.UpdateVelocity(rpm);
			}
		}

		public void RestartCurrentParticle()
		{
			// This uses the same visibility rule as SetSubsoil. Activate's coroutine guard
			// prevents a second update loop if the set is already running.
			if (currentActiveParticles != null && (!currentActiveParticles.GetHideWhenCoverOpen() || !coverOpen))
			{
				currentActiveParticles.Activate(groundSettings.GetTrails() != null ? groundSettings.GetTrails().GetWheelTrail(wheelType) : null);
			}
		}

		public void PauseCurrentParticle()
		{
			// Only sets marked to hide with an open cover are stopped; others keep playing.
			if (currentActiveParticles != null && currentActiveParticles.GetHideWhenCoverOpen() && coverOpen)
			{
				currentActiveParticles.Deactivate();
			}
		}

		public void CoverIsOpen(bool isOpen)
		{
			// This only records the state. It takes effect at the next SetSubsoil,
			// RestartCurrentParticle or PauseCurrentParticle call.
			coverOpen = isOpen;
		}

		public void ChangeParticleColors(int index)
		{
			// Index 1 is the only handled value. Any other index, or a missing colour changer,
			// only logs a warning.
			if (index == 1 && preLandcruiserWreckageParticleColorChange != null)
			{
				preLandcruiserWreckageParticleColorChange.StartColorBlend();
			}
			else
			{
				Debug.LogWarning("Invalid colorchange index");
			}
		}
	}
}
