/*
 * Sandstorm cloud that, once triggered, moves along a bezier track from 0 to 1 in fixed steps. It
 * also starts a watcher coroutine. Two trigger zones report whether the vehicle is at the storm's
 * front or back, and events fire on each change. While the vehicle is in a zone, the camera shakes
 * and that zone's damages apply every fixed step. The first front hit starts speed regulation
 * toward the vehicle's speed. Reaching the end of the track stops all coroutines, and
 * StopApplyingDamage ends the damage and switches the cloud to fadeoutSpeed.
 */
using Alvitec.Toolset;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Alvitec.FarLoneSails
{
	[AddComponentMenu("FarLoneSails/Weather/Effects/Weather Sandstorm")]
	public sealed class WeatherSandstorm : MonoBehaviour
	{
		public enum State { Idle, Running, End	}
		public enum VehicleState { Front, Back, Outside	}

		[SerializeField,ShowOnly]
		State state;

		[SerializeField,ShowOnly]
		VehicleState vehicleState;

		[Header("Settings")]
		public float minimalSpeed = 10f;
		[SerializeField]
		float speed = 30f;
		[SerializeField]
		float fadeoutSpeed = 180f;
		[SerializeField]
		CameraShakeSettings cameraShakeFront;
		[SerializeField]
		CameraShakeSettings cameraShakeBack;
		[SerializeField]
		VehicleModuleDamage[] damageFront;
		[SerializeField]
		VehicleModuleDamage[] damageBack;

		[Header("References")]
		[SerializeField]
		Transform cloud;
		[SerializeField]
		BezierCurve track;
		[SerializeField]
		WeatherSandstormEvents events;

		VehicleState vehicleStateOld;
		bool isFront;
		bool isBack;
		float currentPos;
		float relativeSpeed;
		bool ignoreDamage;
		Coroutine regulateSpeedRoutine;

		void Start()
		{
			vehicleState = VehicleState.Outside;
		}

		/// <summary>
		/// state is the new occupancy of the front zone, true on enter and false on exit.
		/// </summary>
		public void OnTriggerFrontEnter(bool state)
		{
			isFront = state;

			if (isFront)
			{
				SetVehicleState(VehicleState.Front);
			}
			else
			{
				// Leaving the front counts as outside only when the back zone is also empty.
				if(!isBack)
					SetVehicleState(VehicleState.Outside);
			}
		}

		public void OnTriggerBackEnter(bool state)
		{
			isBack = state;

			if (isBack)
			{
				SetVehicleState(VehicleState.Back);
			}
			else
			{
				if(!isFront)
					SetVehicleState(VehicleState.Outside);
			}
		}

		void SetVehicleState(VehicleState newState)
		{
			vehicleStateOld = vehicleState;
			vehicleState = newState;

			// Events fire only when the state actually changes, so repeated enters of the same
			// zone are silent.
			if (vehicleState != vehicleStateOld && vehicleState == VehicleState.Outside)
			{
				events.onOutside.Invoke();
			}

			if (vehicleState != vehicleStateOld && vehicleState == VehicleState.Front)
			{
				events.onFront.Invoke();
			}

			if (vehicleState != vehicleStateOld && vehicleState == VehicleState.Back)
			{
				events.onBack.Invoke();
			}
		}

		void FixedUpdate()
		{
			if (state == State.Running)
			{
				Move();
			}
		}

		public void Trigger()
		{
			currentPos = 0f;
			state = State.Running;
			
			StartCoroutine(ObserveVehicle());
			
			events.onTrigger.Invoke();
		}

		private void Move()
		{ 
			// speed is in km/h; dividing by 3.6 gives m/s, which is then taken as a fraction of
			// the track length. At 30 km/h on a 500 m track that is 0.0167 per second, or about
			// 0.00033 per 0.02 s step, so the crossing takes about 60 s.
			relativeSpeed = (speed/3.6f).Remap(0f, track.length, 0f, 1f, true) * Time.deltaTime;
			currentPos = Mathf.Clamp(currentPos + relativeSpeed, 0f, 1f);
			cloud.position = track.GetPointAt(currentPos);

			if(currentPos >= 1f)
			{
				state = State.End;
				events.onReachedEnd.Invoke();
				// This ends ObserveVehicle and RegulateSpeed. The handle is cleared so a later run
				// could start regulation again.
				StopAllCoroutines();
				regulateSpeedRoutine = null;
			}
		}

		IEnumerator RegulateSpeed()
		{
			// On the first pass firstRun is false, so speed is adjusted at once. Later passes wait
			// until the vehicle is outside the storm.
			bool firstRun = false;

			events.onStormFirstHit.Invoke();

			while (enabled)
			{
				while (firstRun && vehicleState != VehicleState.Outside)
				{
					yield return null;
				}

				float vehicleSpeed = API.Vehicle.modules.motor.GetSpeed();
				float targetSpeed;
				float startSpeed = speed;

				if (vehicleSpeed > minimalSpeed)
				{
					targetSpeed = vehicleSpeed;
				}
				else
				{
					targetSpeed = minimalSpeed;
				}
				
				// Example: with the vehicle at 12 and a minimum of 10, the target is 17, reached
				// over 3 seconds.
				targetSpeed += 5f;

				yield return Waiter.WaitForFixedUpdate(this,3f, 
				 (t) => 
                {
					speed = Mathf.Lerp(startSpeed, targetSpeed, t);
				}, Waiter.Clamp.AfterEnd);

				firstRun = true;
			}
		}

		IEnumerator ObserveVehicle()
		{
			while (enabled)
			{
				if (vehicleState == VehicleState.Front)
				{
					if (!ignoreDamage)
					{
						cameraShakeFront.Apply();
						ApplyDamages(damageFront);
						// Speed regulation starts only on the first front contact while the handle
						// is null.
						if(regulateSpeedRoutine == null)
						{
							regulateSpeedRoutine = StartCoroutine(RegulateSpeed());
						}

					}
				}
				else if (vehicleState == VehicleState.Back)
				{
					if (!ignoreDamage)
					{
						cameraShakeBack.Apply();
						ApplyDamages(damageBack);
					}
				}

				yield return Waiter.waitForFixedUpdate;
			}
		}

		void ApplyDamages(VehicleModuleDamage[] damage)
		{
			for (int i = 0; i < damage.Length; i++)
			{
				damage[i].ApplyDamage();
			}
		}

		public void StopApplyingDamage()
		{
			// ignoreDamage blocks both zones' damage. Regulation is stopped so it cannot overwrite
			// the fade-out speed set below.
			ignoreDamage = true;
			if(regulateSpeedRoutine != null)
			{
				StopCoroutine(regulateSpeedRoutine);
			}
			regulateSpeedRoutine = null;
			events.onStormStopDamage.Invoke();
			speed = fadeoutSpeed;
		}
	}

	[System.Serializable]
	public class WeatherSandstormEvents
	{
		public UnityEvent onTrigger;
		public UnityEvent onStormFirstHit;
		public UnityEvent onStormStopDamage;
		public UnityEvent onReachedEnd;
		public UnityEvent onOutside;
		public UnityEvent onFront;
		public UnityEvent onBack;
	}
}
