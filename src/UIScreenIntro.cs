/*
 * Plays the intro. After an initial delay the logo and then the press-any-key text fade in, and
 * the screen waits for any key. The text and then the logo fade out, the panel is hidden and the
 * fade-out event fires. Init also starts analytics, applies automatic settings and resets play
 * time before the sequence runs.
 */
using System.Collections;
using Alvitec.Toolset;
using UnityEngine;
using UnityEngine.Events;

namespace Alvitec.FarLoneSails
{
	public sealed class UIScreenIntro : MonoBehaviour
	{
		#region Fields
		#region Serialized
		[Header("References")]
		[SerializeField] private GameObject panel;
		[SerializeField] private CanvasGroup textPressAnyKey;
		[SerializeField] private CanvasGroup logo;

		[Header("Events")]
		[SerializeField] private UnityEvent onFadeIn;
		[SerializeField] private UnityEvent onFadeOut;

		[Header("Settings")]
		[SerializeField] private float initDelay = 1;
		[SerializeField] private Vector2 timeText = new Vector2(1, 3);
		/// <summary>
		/// The x component is the fade-in time and the y component the fade-out time, in the order
		/// they are used below.
		/// </summary>
		[SerializeField] private Vector2 timeLogo = new Vector2(7, 5);
		#endregion
		private bool keyPressed;
		private WaitForSeconds yieldInitDelay;
		#endregion
		#region Unity Event Functions
		private void Start()
		{
			// Cached once here; Init relies on Start having run so the delay is set.
			yieldInitDelay = new WaitForSeconds(initDelay);
		}

		#region Public Methods
		public void Init()
		{
			API.AnalyticManager.StartSession();
			API.UIManager.GetAutomaticSettings().SetSettings();
			API.AchievementManager.SetCurrentPlayTime(0);
			StartCoroutine(ProcessScreen());
		}

		private IEnumerator ProcessScreen()
		{
			yield return yieldInitDelay;

			panel.SetActive(true);

			yield return Waiter.WaitForUpdate(this, timeLogo.x, t => {
				logo.alpha = t;
			});
			yield return Waiter.WaitForUpdate(this, timeText.x, t => {
				textPressAnyKey.alpha = t;
			});
			onFadeIn.Invoke();

			// Polls once per frame until any key is held.
			while(!keyPressed) {
				if(UnityEngine.Input.anyKey) {
					keyPressed = true;
				}

				yield return null;
			}

			yield return Waiter.WaitForUpdate(this, timeText.y, t => {
				// Fade-outs invert the Waiter value so alpha falls while it rises.
				textPressAnyKey.alpha = 1 - t;
			});
			yield return Waiter.WaitForUpdate(this, timeLogo.y, t => {
				logo.alpha = 1 - t;
			});

			panel.SetActive(false);
			onFadeOut.Invoke();
		}

		public void AddOnFadeInListener(UnityAction listener)
		{
			onFadeIn.AddListener(listener);
		}

		public void RemoveOnFadeInListener(UnityAction listener)
		{
			onFadeIn.RemoveListener(listener);
		}

		public void AddOnFadeOutListener(UnityAction listener)
		{
			onFadeOut.AddListener(listener);
		}

		public void RemoveOnFadeOutListener(UnityAction listener)
		{
			onFadeOut.RemoveListener(listener);
		}
		#endregion
		#endregion
	}
}
