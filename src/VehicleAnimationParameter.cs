/*
 * Caches the Animator hash of the speed parameter so animator calls avoid string lookups.
 */
using UnityEngine;

namespace Alvitec.FarLoneSails
{
	public static class VehicleAnimationParameter
	{
		public static int speed = Animator.StringToHash("speed");
	}
}
