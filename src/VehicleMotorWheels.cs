/*
 * Holds the vehicle's three wheels and two extra wheel colliders used as a brake aid.
 * ActivateBackBreakWheel zeroes and deactivates the back wheel and turns both helper colliders on
 * sideways. After three waits, it repeatedly sizes the front helper's radius from the motor speed.
 * When the radius reaches the matrix's w bound, it brakes hard until the sail force is no more
 * than 0.75. StopFallingOver changes that bound and turns the braking step off.
 */
using System;
using System.Collections;
using Alvitec.Toolset;
using UnityEngine;

namespace Alvitec.FarLoneSails
{
	[Serializable]
	public sealed class VehicleMotorWheels : MonoBehaviour
	{
		[Header("Settings")]
		[SerializeField]
		private Vector4 breakHelperWheelRadiusMatrix;

		[Header("References")]
		[SerializeField]
		private VehicleWheel frontLeft;

		[SerializeField]
		private VehicleWheel frontRight;

		[SerializeField]
		private VehicleWheel back;

		[SerializeField]
		private WheelCollider breakHelperWheelFront;

		[SerializeField]
		private WheelCollider breakHelperWheelBack;

		private bool stopFallingOver;

		private void Awake()
		{
			// Helpers start disabled so they act only after ActivateBackBreakWheel.
			breakHelperWheelFront.enabled = false;
			breakHelperWheelBack.enabled = false;
		}

		public VehicleWheel GetFrontLeft()
		{
			return frontLeft;
		}

		public VehicleWheel GetFrontRight()
		{
			return frontRight;
		}

		public VehicleWheel GetBack()
		{
			return back;
		}

		public void PositionWheels(float motorForce)
		{
			back.UpdatePosition(true);
			frontLeft.UpdatePosition(false);
			frontRight.UpdatePosition(false);
		}

		public void ActivateBackBreakWheel()
		{
			back.SetMotorTorque(0f);
			back.Deactivate();
			breakHelperWheelFront.enabled = true;
			// A 90 degree steer angle turns the helper wheels across the direction of travel.
			breakHelperWheelFront.steerAngle = 90f;
			breakHelperWheelBack.enabled = true;
			breakHelperWheelBack.steerAngle = 90f;
			StartCoroutine(UpdateBreakHelperWheel());
		}

		private IEnumerator UpdateBreakHelperWheel()
		{
			yield return Waiter.waitFor3Second;
			yield return Waiter.waitFor3Second;
			yield return Waiter.waitFor3Second;
			while (base.enabled)
			{
				float speed = API.Vehicle.modules.motor.GetSpeed();
				// The remap clamps to the matrix's output range. Equality with w means the speed
				// has pushed the radius to that bound.
				float radius = Converter.Remap(speed, breakHelperWheelRadiusMatrix, true);
				breakHelperWheelFront.radius = radius;
				if (!stopFallingOver && radius == breakHelperWheelRadiusMatrix.w)
				{
					// The resize loop is paused while it waits on this coroutine.
					yield return StartCoroutine(WaitUntilUnstuck());
				}
				yield return Waiter.waitForFixedUpdate;
			}
		}

		private IEnumerator WaitUntilUnstuck()
		{
			float breakForce = API.Vehicle.modules.motor.GetButtonBreak().GetForce();
			// This brakes at 1.75 times the brake button force. The brake is reapplied each
			// physics step if it was released elsewhere, and released once the sail force drops to
			// 0.75 or less.
			API.Vehicle.modules.motor.Break(breakForce * 1.75f);
			while (API.Vehicle.modules.sail.GetButtonForce() > 0.75f)
			{
				if (!API.Vehicle.modules.motor.IsOnBrakes())
				{
					API.Vehicle.modules.motor.Break(breakForce * 1.75f);
				}
				yield return Waiter.waitForFixedUpdate;
			}
			API.Vehicle.modules.motor.ReleaseBreak();
		}

		public void StopFallingOver()
		{
			// This raises the w bound to 3.5, and the flag stops further unstuck braking.
			breakHelperWheelRadiusMatrix.w = 3.5f;
			stopFallingOver = true;
		}

		public void DamageFrontWheels()
		{
			frontLeft.SetBroken();
			frontRight.SetBroken();
		}

		public bool AreWheelsDamaged()
		{
			// Only the front-left wheel is checked. DamageFrontWheels breaks both front wheels
			// together.
			return frontLeft.IsBroken();
		}
	}
}
