/*
 * Runs the in-game pause menu. The pause input switches between paused and running: Time.timeScale
 * goes to 0 or 1, the pause panel and its sub-panels are shown or hidden, and listeners are told
 * through a C# event and inspector UnityEvents. Every time the menu opens, it reloads save points
 * to show or hide the load button and last-save time, and it starts a background routine that
 * unloads unused assets. Cancel in a sub-panel goes back to the navigation panel and refocuses the
 * button stored through SetLastActiveNavButton. The public methods are meant as UI callbacks.
 */
using System.Collections;
using Alvitec.FarLoneSails.Input;
using UnityEngine;
using UnityEngine.UI;
using Application = UnityEngine.Application;

namespace Alvitec.FarLoneSails
{
	public sealed class UIScreenPause : MonoBehaviour
	{
		/// <summary>
		/// Raised with true on pause and false on resume. It is null while no listener is attached,
		/// so every raise checks for null first.
		/// </summary>
		private event OnScreenPause onScreenPause;
		[Header("Settings")]
		[SerializeField] private bool enablePauseScreen = true;

		[Header("References")]
		[SerializeField] private GameObject panelPause = null;
		[SerializeField] private GameObject panelNavigation = null;
		[SerializeField] private GameObject panelLoad = null;
		[SerializeField] private GameObject panelSettings = null;
		[SerializeField] private GameObject panelDevSettings = null;
		[SerializeField] private GameObject panelControls = null;
		[SerializeField] private GameObject panelNewGame = null;
		[SerializeField] private GameObject panelQuit = null;

		[SerializeField] private Selectable buttonResume = null;
		[SerializeField] private Selectable buttonLoad = null;
		[SerializeField] private Selectable buttonSettings = null;
		[SerializeField] private Selectable buttonDevSettings = null;

		[SerializeField] private Text lastSaveGameText = null;
		[SerializeField] private Text lastSaveGameQuitText = null;

		[SerializeField] private Text versionText = null;
		
		[Header("Events")]
		[SerializeField] private UnityEngine.Events.UnityEvent onDemoModeOn = null;
		[SerializeField] private UnityEngine.Events.UnityEvent onDemoModeOff = null;

		[SerializeField] private UnityEngine.Events.UnityEvent onPauseOn = null;
		[SerializeField] private UnityEngine.Events.UnityEvent onPauseOff = null;

		private bool isPaused;
		private Coroutine cleanUpRoutine;
		/// <summary>
		/// Stays null until SetLastActiveNavButton is called. ReturnToNavigation selects it, so a
		/// null value leaves nothing selected.
		/// </summary>
		private GameObject lastSelectedNavButton;

		private void Start()
		{
			versionText.text = "v" + API.AnalyticManager.GetVersion();
			// A pause panel left active in the scene enters the paused state at start, so time
			// scale, input mode and focus match what is visible.
			if (panelPause.activeSelf)
			{
				OnPauseOn();
			}

			CheckSaveGames();
		}

		public void CheckSaveGames()
		{
			StartCoroutine(ICheckSaveGames());
		}

		private IEnumerator ICheckSaveGames()
		{
			// Waits for the save points to load before asking for the latest index. An index of -1
			// means no save exists.
			yield return StartCoroutine(API.SaveManager.LoadSavePoints());

			if (API.SaveManager.GetLatestSavePointIndex() != -1)
			{
				HandleLastSaveGame(true);
			}
			else
			{
				HandleLastSaveGame(false);
			}
		}

		private void HandleLastSaveGame(bool state)
		{
			// Navigation is a struct, so this is a copy. It is edited and written back at the end,
			// and without that assignment the change would be lost. Down from resume goes to the
			// load button when a save exists, and otherwise skips the hidden load button to reach
			// settings.
			Navigation nav = buttonResume.navigation;
			if (state)
			{
				nav.selectOnDown = buttonLoad;

				buttonLoad.gameObject.SetActive(true);
				int i = API.SaveManager.GetLatestSavePointIndex();
				// The save point's Date is treated as ticks. The same formatted time and date
				// appear on both the pause and quit panels.
				System.DateTime dt = new System.DateTime(API.SaveManager.GetSavePointByIndex(i).Date);

				lastSaveGameText.text = dt.ToShortTimeString() + " - " + dt.ToShortDateString();
				lastSaveGameText.gameObject.SetActive(true);

				lastSaveGameQuitText.text = lastSaveGameText.text;
				lastSaveGameQuitText.gameObject.SetActive(true);
			}
			else
			{
				nav.selectOnDown = buttonSettings;

				buttonLoad.gameObject.SetActive(false);
				lastSaveGameText.gameObject.SetActive(false);
				lastSaveGameQuitText.gameObject.SetActive(false);
			}

			buttonResume.navigation = nav;
		}

		private void Update()
		{
			// Back button
			if (enablePauseScreen && InputHandler.GetControls().Pause.WasPressed && API.SaveManager.GetState() != SaveGame.SaveManager.State.Loading)
			{
				if (isPaused)
				{
					ReturnToNavigation();
					OnPauseOff();
				}
				else
				{
					OnPauseOn();
				}
			}

			// B button
			if (isPaused && !panelNavigation.activeSelf && InputHandler.GetControls().Cancel.WasPressed)
			{
				ReturnToNavigation();
			}

			if (isPaused && panelNavigation.activeSelf)
			{
				// Toggles the dev settings button. On keyboard, left shift must be pressed this
				// frame while right shift is held. On a gamepad, left trigger and right bumper
				// must be held while D-pad left is pressed. Each match flips the button's
				// visibility.
				bool isWin = UnityEngine.Input.GetKeyDown(KeyCode.LeftShift) && UnityEngine.Input.GetKey(KeyCode.RightShift);
				bool isConsole = InputHandler.GetActiveDevice().LeftTrigger.IsPressed && InputHandler.GetActiveDevice().RightBumper.IsPressed && InputHandler.GetActiveDevice().DPadLeft.WasPressed;
				if (isWin || isConsole)
					buttonDevSettings.gameObject.SetActive(!buttonDevSettings.gameObject.activeSelf);
			}
		}

		public void AddOnScreenPauseListener(OnScreenPause listener)
		{
			onScreenPause += listener;
		}

		public void RemoveOnScreenPauseListener(OnScreenPause listener)
		{
			onScreenPause -= listener;
		}

		public void OnPauseOn()
		{
			isPaused = true;
			InputHandler.SetMenu(true);

			// Reloads save info each time the menu opens, so the load entry and last-save text
			// include saves written since the previous check.
			StartCoroutine(ICheckSaveGames());

			// Set Pause
			Time.timeScale = 0;
			panelPause.SetActive(true);
			ShowNavigationPanel(true);
			InvokeDemoModeEvents();

			// Gives keyboard and gamepad focus to the resume button.
			UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(buttonResume.gameObject);

			// Invoke Event
			if (onScreenPause != null)
			{
				onScreenPause(true);
			}

			// Clean Up
			if (cleanUpRoutine != null)
				StopCoroutine(cleanUpRoutine);
			cleanUpRoutine = StartCoroutine(CleanUpInBackground());

			onPauseOn.Invoke();
		}

		public void OnPauseOff()
		{
			// The pause-off UnityEvent fires first, while time is still frozen. The pause-on
			// UnityEvent fires last.
			onPauseOff.Invoke();

			// Stop Cleanup
			if (cleanUpRoutine != null)
				StopCoroutine(cleanUpRoutine);

			// Reset Pause
			UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
			panelPause.SetActive(false);
			HideAllPanels();
			Time.timeScale = 1;

			if (onScreenPause != null)
			{
				onScreenPause(false);
			}
			InputHandler.UpdateLastInputTime();

			isPaused = false;
			InputHandler.SetMenu(false);
		}

		IEnumerator CleanUpInBackground()
		{
			// Wait for 2 secs for scene to load
			yield return new WaitForSecondsRealtime(2f);

			// Polls the unload operation once per frame until it is done, then collects garbage.
			// The wait uses realtime seconds because timeScale is 0 while paused.
			AsyncOperation o = Resources.UnloadUnusedAssets();
			while (!o.isDone)
			{
				yield return null;
			}

			API.Logic.CollectGarbage();

			cleanUpRoutine = null;
		}

		private void ReturnToNavigation()
		{
			HideAllPanels();
			ShowNavigationPanel(true);
			UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(lastSelectedNavButton);
		}

		// Behavior
		public void Resume()
		{
			API.Character.ResetJump();
			OnPauseOff();
		}

		public void Restart()
		{
			OnPauseOff();
			// Unpauses before restarting so time scale and input mode are restored first.
			API.SceneManager.RestartGame(false);
		}

		public void LoadLab()
		{
			OnPauseOff();
			API.SceneManager.LoadLab();
		}

		public void Exit()
		{
			API.Logic.QuitGame();
		}

		public void SelectObject(GameObject go)
		{
			UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(go);
		}

		// Panels
		public void ShowNavigationPanel(bool state)
		{
			panelNavigation.SetActive(state);
		}

		public void ShowLoadPanel(bool state)
		{
			panelLoad.SetActive(state);
		}

		public void ShowSettingPanel(bool state)
		{
			panelSettings.SetActive(state);
		}

		public void ShowDevSettingPanel(bool state)
		{
			panelDevSettings.SetActive(state);
		}

		public void ShowControlsPanel(bool state)
		{
			panelControls.SetActive(state);
		}

		public void ShowNewGamePanel(bool state)
		{
			panelNewGame.SetActive(state);
		}

		public void ShowQuitPanel(bool state)
		{
			panelQuit.SetActive(state);
		}

		/// <summary>
		/// Stores the button that ReturnToNavigation refocuses after a sub-panel closes.
		/// </summary>
		public void SetLastActiveNavButton(GameObject navGo)
		{
			lastSelectedNavButton = navGo;
		}

		public void HideAllPanels()
		{
			// Clears the selection so a button on a hidden panel cannot keep focus.
			UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
			ShowNavigationPanel(false);
			ShowLoadPanel(false);
			ShowSettingPanel(false);
			ShowDevSettingPanel(false);
			ShowControlsPanel(false);
			ShowNewGamePanel(false);
			ShowQuitPanel(false);
		}

		public bool IsPaused()
		{
			return isPaused;
		}

		public void ToggleDemoMode()
		{
			// Flips the demo flag in settings, then fires the matching UnityEvent.
			API.Settings.GetDemoConfig().SetEnabled(!API.Settings.GetDemoConfig().GetEnabled());
			InvokeDemoModeEvents();
		}

		private void InvokeDemoModeEvents()
		{
			if (API.Settings.GetDemoConfig().GetEnabled())
			{
				onDemoModeOn.Invoke();
			}
			else
			{
				onDemoModeOff.Invoke();
			}
		}
	}
}
