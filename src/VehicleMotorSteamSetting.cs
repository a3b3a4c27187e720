/*
 * A serializable set of inspector values for the motor's steam behaviour: curves and multipliers
 * for filling, releasing, slowly losing steam and motor damage, plus timing values for the release
 * cycle. It holds no logic, so the code that reads these numbers decides how they combine.
 */
using System;
using Alvitec.Toolset;
using UnityEngine;

namespace Alvitec.FarLoneSails
{
	[Serializable]
	public sealed class VehicleMotorSteamSetting
	{
		[CurveProperty]
		[Tooltip("the way it scales the accelerationForce when releasing steam")]
		public AnimationCurve accelerationCurve;

		[Tooltip("this curve calcs the force multiplier relative to the steam amount")]
		[CurveProperty]
		public AnimationCurve pushCurve;

		[Tooltip("multiplier of filling up steam - realtive to energy consumption")]
		public float accumulationForce = 1.7f;

		[Tooltip("multiplier of filling up steam - realtive to energy consumption - when in damage range")]
		public float accumulationForceInDamge = 0.25f;

		[Tooltip("motor force multiplier when releasing steam")]
		public float accelerationForce = 40f;

		[Tooltip("when the motor has no inputs steam reduces it self automaticle with this multiplier")]
		public float decelerationForce = 0.1f;

		[Tooltip("when the motor has no inputs steam reduces it self automaticle with this multiplier")]
		public float decelerationForceOnLimit = 0.025f;

		[Tooltip("the time it takes to release steam when it's full")]
		public float releaseTime = 2f;

		[Tooltip("the time it takes ater the steam was released before it can be filled up again")]
		public float waitAfterRelease = 1f;

		/// <summary>
		/// The Range attribute only limits the inspector slider to 0..100. Values assigned from
		/// code are not clamped.
		/// </summary>
		[Tooltip("the amount of steam that starts to take damage to the motor")]
		[Range(0f, 100f)]
		public float damageLimit = 85f;

		[Tooltip("the damage multiplier is used to control how fast damage will take place")]
		public float damageMultiplier = 1.5f;

		/// <summary>
		/// These three multipliers have no tooltip. Nothing in this class reads or limits them.
		/// </summary>
		public float smallSteamMultiplier = 1f;

		public float bigSteamMultiplier = 1f;

		public float increasedSteamGenerationMultiplier = 2f;
	}
}
