/*
 * Handles the game-over fade and the fade back in after a save is loaded. GameOver disables input,
 * fades in the text, then fades the background to opaque while the master volume fades out, and
 * re-enables input after a wait. A listener on the save manager starts the fade back in once
 * loading finishes. Panel visibility follows the background fade: it is shown when fading to 1 and
 * hidden when fading to 0.
 */
using UnityEngine;
using UnityEngine.Serialization;
using Alvitec.Toolset;
using System.Collections;
using Alvitec.FarLoneSails.SaveGame;

namespace Alvitec.FarLoneSails
{
	public sealed class UIScreenGameOver : MonoBehaviour
	{
		#region Fields
		#region Serialized
		[Header("Referenes")]
		[SerializeField] private GameObject panel;
		[SerializeField] private CanvasGroup textGameOver;
		[SerializeField] private CanvasGroup backgroundGameOver;
		[Header("Settings")]
		[SerializeField] [FormerlySerializedAs("timeDeathText")] private float timeGameOverText = 3;
		[SerializeField] [FormerlySerializedAs("timeDeathBackground")] private float timeGameOverBackground = 5;
		[SerializeField] [FormerlySerializedAs("timeAfterDeathBackground")] private float timeGameOverAfterBackground = 5;
		#endregion
		/// <summary>
		/// Non-null while the post-load fade runs, so repeated load events do not start a second
		/// one.
		/// </summary>
		private Coroutine fadeInAfterLoadingRoutine;
		#endregion
		#region Unity Event Functions
		private void Awake()
		{
			API.SaveManager.AddOnLoadSaveGameListener(OnLoadingDone);
		}

		private void OnDestroy()
		{
			// Checks that the save manager still exists during teardown before unregistering.
			if(API.SaveManager != null) {
				API.SaveManager.RemoveOnLoadSaveGameListener(OnLoadingDone);
			}
		}

		private void OnLoadingDone(SaveManager.EventType type)
		{
			if(type == SaveManager.EventType.AfterLoading && fadeInAfterLoadingRoutine == null) {
				fadeInAfterLoadingRoutine = StartCoroutine(IFadeInAferLoading());
			}
		}
		#endregion
		#region Public Methods
		public Coroutine FadeBackgroundTo(float value, float time)
		{
			return StartCoroutine(IFadeBackgroundTo(value, time));
		}

		private IEnumerator IFadeBackgroundTo(float value, float time)
		{
			// The panel is only switched on or off for exact targets of 1 and 0; intermediate
			// fades leave it as is.
			if(value == 1f && !panel.activeSelf) {
				panel.SetActive(true);
			}

			// The starting alpha is captured once so the lerp runs from where the fade began to
			// the target.
			float current = backgroundGameOver.alpha;
			yield return Waiter.WaitForUpdate(this, time, t => {
				backgroundGameOver.alpha = Mathf.Lerp(current, value, t);
			});

			if(value == 0f && panel.activeSelf) {
				panel.SetActive(false);
			}
		}

		public Coroutine GameOver()
		{
			return StartCoroutine(IGameOver());
		}

		private IEnumerator IGameOver()
		{
			textGameOver.alpha = 0;
			panel.SetActive(true);
			InputHandler.SetEnable(false);

			yield return Waiter.WaitForUpdate(this, timeGameOverText, t => {
				textGameOver.alpha = t;
			});
			// Started without waiting, so the volume fade runs in parallel with the background
			// fade below.
			StartCoroutine(API.SoundManager.FadeMasterVolume(0, timeGameOverBackground));
			yield return FadeBackgroundTo(1, timeGameOverBackground);
			yield return new WaitForSeconds(timeGameOverAfterBackground);
			InputHandler.SetEnable(true);
		}

		private IEnumerator IFadeInAferLoading()
		{
			// After loading from startup the pause screen opens and the background fades from its
			// current alpha; otherwise it snaps to opaque first and fades out.
			if(API.SceneManager.IsLastSavePointLoadedFromStartup()) {
				API.SceneManager.ResetLastSavePointLoadedFromStartup();
				API.UIManager.GetPauseScreen().OnPauseOn();
			}
			else {
				backgroundGameOver.alpha = 1f;
				panel.SetActive(true);
			}

			yield return FadeBackgroundTo(0, timeGameOverBackground);
			panel.SetActive(false);
			fadeInAfterLoadingRoutine = null;
		}
		#endregion
	}
}
