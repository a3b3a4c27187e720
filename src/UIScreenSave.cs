/*
 * Fades a CanvasGroup in and out. Show and Hide return their coroutines so callers can yield on
 * them. Show raises alpha from 0 to 1 over timeFadeIn and then holds for showMinimumTime. Hide
 * lowers it back over timeFadeOut.
 */
using System.Collections;
using UnityEngine;
using Alvitec.Toolset;

namespace Alvitec.FarLoneSails
{
	public sealed class UIScreenSave : MonoBehaviour
	{
		#region REFERENCES

		[Header("Referenes")]
		[SerializeField] private CanvasGroup saveBackground = null;

		#endregion REFERENCES

		#region SETTINGS

		[Header("Settings")]
		[SerializeField] private float timeFadeIn = 1f;
		[SerializeField] private float showMinimumTime = 1f;
		[SerializeField] private float timeFadeOut = 1f;

		/// <summary>
		/// Built in Start and reused. If Show runs before Start, this is still null and the hold is
		/// a single frame.
		/// </summary>
		private YieldInstruction yieldShowMinimum = null;

		#endregion SETTINGS

		private void Start()
		{
			yieldShowMinimum = new WaitForSeconds(showMinimumTime);
		}

		public Coroutine Show()
		{
			return StartCoroutine(FadeIn());
		}

		public Coroutine Hide()
		{
			return StartCoroutine(FadeOut());
		}

		private IEnumerator FadeIn()
		{
			float progress = 0;
			// t grows by deltaTime / timeFadeIn each fixed step. With timeFadeIn 1 and steps of
			// 0.02, the fade takes about 50 steps.
			for (float t = 0; t < 1; t += Time.deltaTime / timeFadeIn)
			{
				saveBackground.alpha = t;
				progress = t;
				yield return Waiter.waitForFixedUpdate;
			}

			// progress only ever holds values below 1, so this always snaps alpha to exactly 1
			// after the loop.
			if (progress < 1)
			{
				saveBackground.alpha = 1;
			}

			yield return yieldShowMinimum;
		}

		private IEnumerator FadeOut()
		{
			float progress = 0;
			for (float t = 0; t < 1; t += Time.deltaTime / timeFadeOut)
			{
				saveBackground.alpha = 1 - t;
				progress = t;
				yield return Waiter.waitForFixedUpdate;
			}

			if (progress < 1)
			{
				// Snaps alpha to exactly 0, because the last value the loop wrote is above 0.
				saveBackground.alpha = 0;
			}
		}
	}
}
