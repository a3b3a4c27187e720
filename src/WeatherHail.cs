/*
 * Hail area that counts the vehicle rigidbodies inside its trigger proxy. The first entry starts a
 * damage loop and fires onEnterHail, and the last exit stops it and fires onExitHail. On each pass
 * the loop shakes the camera and then applies every damage in turn. Damages are spaced by a random
 * duration between damageInterval.x and damageInterval.y.
 */
using Alvitec.Toolset;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Alvitec.FarLoneSails
{
	[AddComponentMenu("FarLoneSails/Weather/Effects/Weather Hail")]
	public sealed class WeatherHail : MonoBehaviour, ITriggerProxyRigidbodyTarget
	{
		[Header("Settings")]
		[SerializeField]
		CameraShakeSettings cameraShake;
		[SerializeField]
		VehicleModuleDamage[] damages;
		[SerializeField]
		Vector2 damageInterval;

		[Header("Settings")]
		[SerializeField]
		UnityEvent onEnterHail;
		[SerializeField]
		UnityEvent onExitHail;

		int vehiclePartsCounter;
		Coroutine inHailRoutine;

		IEnumerator InHailIdle()
		{
			while (enabled)
			{
				cameraShake.Apply();

				float duration = UnityEngine.Random.Range(damageInterval.x, damageInterval.y);

				for (int i = 0; i < damages.Length; i++)
				{
					damages[i].ApplyDamage();
					// t grows by deltaTime/duration each frame, so the wait lasts about duration
					// seconds; a 2 s duration at 60 fps is about 120 frames.
					for (float t = 0f; t < 1f; t += Time.deltaTime / duration)
						yield return null;
				}
				// With no damages, this wait keeps the while loop from running without yielding.
				if (damages.Length == 0)
					yield return new WaitForSeconds(duration);
			}
		}

		public void OnRigidbodyEnterProxy(Rigidbody rigidbody)
		{
			vehiclePartsCounter += 1;

			// Several parts can enter at once, so only the transition from zero to one starts the
			// routine.
			if(vehiclePartsCounter == 1)
			{
				if(inHailRoutine != null)
				{
					StopCoroutine(inHailRoutine);
				}
				inHailRoutine = StartCoroutine(InHailIdle());

				onEnterHail.Invoke();
			}
		}

		public void OnRigidbodyExitProxy(Rigidbody rigidbody)
		{
			vehiclePartsCounter -= 1;

			// The routine stops only when the last counted part has left.
			if(vehiclePartsCounter == 0)
			{
				if(inHailRoutine != null)
				{
					StopCoroutine(inHailRoutine);
				}

				onExitHail.Invoke();
			}
		}
	}
}
