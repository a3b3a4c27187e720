/*
 * Runs the end-of-game sequence. It stops the analytics session, disables input, shows the end
 * panel and fades in the text and then the background. After a further wait it restarts through
 * the pause screen. EndDemo runs the same sequence only when the demo configuration is enabled.
 */
using UnityEngine;
using Alvitec.Toolset;
using System.Collections;

namespace Alvitec.FarLoneSails
{
	public sealed class UIScreenEnd : MonoBehaviour
	{
		#region Fields
		#region Serialized
		[Header("Referenes")]
		[SerializeField] private GameObject panel;
		[SerializeField] private CanvasGroup endText;
		[SerializeField] private CanvasGroup endBackground;
		[Header("Settings")]
		[SerializeField] private float timeEndText = 3;
		[SerializeField] private float timeEndBackground = 5;
		[SerializeField] private float timeAfterEndBackground = 5;
		#endregion
		#endregion
		#region Unity Event Functions
		#region Public Methods
		private void Start()
		{
		}

		public void End()
		{
			API.AnalyticManager.StopSession();
			StartCoroutine(EndFadeOut());
		}

		public void EndDemo()
		{
			if(API.Settings.GetDemoConfig().GetEnabled()) {
				API.AnalyticManager.StopSession();
				StartCoroutine(EndFadeOut());
			}
		}

		private IEnumerator EndFadeOut()
		{
			InputHandler.SetEnable(false);

			panel.SetActive(true);

			// Each Waiter callback writes its value straight to alpha; the text finishes before
			// the background starts.
			yield return Waiter.WaitForFixedUpdate(this, timeEndText, t => {
				endText.alpha = t;
			});
			yield return Waiter.WaitForFixedUpdate(this, timeEndBackground, t => {
				endBackground.alpha = t;
			});
			yield return new WaitForSeconds(timeAfterEndBackground);

			API.UIManager.GetPauseScreen().Restart();
		}
		#endregion
		#endregion
	}
}
