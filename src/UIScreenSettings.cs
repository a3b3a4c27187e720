/*
 * Settings screen. On enable it stops automatic settings, then copies the current config into the
 * sliders and into rows of CanvasGroup slot labels. Fullscreen, vibration and language rows appear
 * only on matching platforms or controllers. Each row has a Select*Field method called when the
 * row is selected. While its flag is set, Update turns left and right menu swipes into the row's
 * Set* call. That call wraps the index, applies the setting, shows the chosen slot at alpha 1 and
 * dims the others to 0.25. Passing init=true skips onValueChange and hides the unchosen slots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Alvitec.FarLoneSails.Input;
using UnityEngine;
using UnityEngine.UI;

namespace Alvitec.FarLoneSails
{
	public sealed class UIScreenSettings : MonoBehaviour
	{
		#region REFERENCES

		[SerializeField] private Text volumeValue = null;
		[SerializeField] private Slider volumeSlider = null;
		[SerializeField] private Text brightnessValue = null;
		[SerializeField] private Slider brightnessSlider = null;
		[SerializeField] private GameObject fullscreenPanel = null;
		[SerializeField] private GameObject vibrationPanel = null;
		[SerializeField] private GameObject languagePanel = null;
		[SerializeField] private UIScreenControls screenControls = null;

		[SerializeField] private CanvasGroup[] resolutionSlots = null;
		/// <summary>
		/// Holds the full inspector array, captured on the first CalcResolutions. This lets
		/// resolutionSlots be trimmed to the list size on each enable and grow back later.
		/// </summary>
		private CanvasGroup[] allResolutionSlots = null;
		[SerializeField] private CanvasGroup[] fullscreenSlots = null;
		[SerializeField] private CanvasGroup[] qualitySlots = null;
		[SerializeField] private CanvasGroup[] vsyncSlots = null;
		[SerializeField] private CanvasGroup[] vibrationSlots = null;
		[SerializeField] private CanvasGroup[] languageSlots = null;

		[SerializeField] private UnityEngine.Events.UnityEvent onValueChange = null;
		[SerializeField] private UnityEngine.Events.UnityEvent onSelectRow = null;

		List<Resolution> resolutions = new List<Resolution>();
		bool resolutionFieldActive = false;
		bool qualityFieldActive = false;
		bool fullscreenFieldActive = false;
		bool vsyncFieldActive = false;
		bool vibrationFieldActive = false;
		bool languageFieldActive = false;
		/// <summary>
		/// Index of the active size in both resolutions and resolutionSlots.
		/// </summary>
		int currentResolution = 0;

		#endregion REFERENCES

		// Awake
		public void OnEnable()
		{
			if (API.UIManager.GetAutomaticSettings().IsRunngin())
			{
				API.UIManager.GetAutomaticSettings().Stop();
			}

			API.UIManager.GetAutomaticSettings().SetToDone();

			// Resolution Setting
			CalcResolutions();

			// Volume Setting
			float vol = API.Settings.GetGeneralConfig().GetVolume();
			volumeSlider.value = vol;
			SetVolumeText(vol);

			// Brightness Setting
			float brightness = API.Settings.GetGeneralConfig().GetBrightness();
			brightnessSlider.value = brightness;
			SetBrightnessText(brightness);

			//// Quality Settings
			int quality = (int)API.Settings.GetGeneralConfig().GetQuality();
			// The initial sync passes init=true so opening the screen does not fire onValueChange.
			SetQuality(quality, true);

			//// VSync Setting
			int vsync = API.Logic.GetVsync();
			SetVsync(vsync, true);

			if (API.Logic.GetPlatform() != Platform.XboxOne && API.Logic.GetPlatform() != Platform.PlayStation)
			{
				fullscreenPanel.SetActive(true);
				SetFullscreen(Screen.fullScreen, true);
			}
			else
			{
				fullscreenPanel.SetActive(false);
			}

			if (IsGamePadAttached())
			{
				vibrationPanel.SetActive(true);
				bool vib = API.Settings.GetGeneralConfig().GetVibration();
				SetVibration(vib, true);
			}
			else
			{
				vibrationPanel.SetActive(false);
			}

			if (IsLanguageSupportedPlatform())
			{
				languagePanel.SetActive(true);
				int lang = API.LocalizationManager.GetCurrentLangByMatrix();
				SetLanguage(lang, true);
			}
			else
			{
				languagePanel.SetActive(false);
			}
		}

		void Update()
		{
			// Both swipes are read once per frame. If both are true in one frame, +1 and then -1
			// are applied.
			bool right = InputHandler.MenuRightSwipe();
			bool left = InputHandler.MenuLeftSwipe();

			// Resolutions
			if (resolutionFieldActive)
			{
				if (right)
				{
					// SetResolution wraps, so stepping past the last slot returns to 0 and
					// stepping below 0 goes to the last slot.
					SetResolution(currentResolution + 1);
				}
				if (left)
				{
					SetResolution(currentResolution - 1);
				}
			}

			// Quality
			if (qualityFieldActive)
			{
				if (right)
				{
					SetQuality((int)API.Settings.GetGeneralConfig().GetQuality() + 1);
				}
				if (left)
				{
					SetQuality((int)API.Settings.GetGeneralConfig().GetQuality() - 1);
				}
			}

			// Fullscreen
			if (fullscreenFieldActive)
			{
				if (right || left)
				{
					// Fullscreen and vibration are on/off, so a swipe in either direction flips
					// them.
					SetFullscreen(!Screen.fullScreen);
				}
			}

			// Vsync
			if (vsyncFieldActive)
			{
				if (right)
				{
					SetVsync(API.Logic.GetVsync() + 1);
				}
				if (left)
				{
					SetVsync(API.Logic.GetVsync() - 1);
				}
			}

			// Vibration
			if (vibrationFieldActive)
			{
				if (right || left)
				{
					SetVibration(!API.Settings.GetGeneralConfig().GetVibration());
				}
			}

			// Language
			if (languageFieldActive)
			{
				if (right)
				{
					SetLanguage(API.LocalizationManager.GetCurrentLangByMatrix() + 1);
				}
				if (left)
				{
					SetLanguage(API.LocalizationManager.GetCurrentLangByMatrix() - 1);
				}
			}
		}

		private void CalcResolutions()
		{
			int currW = Screen.width;
			int currH = Screen.height;

			// Reset
			resolutions.Clear();

			// Get all possible resolutions
			Resolution[] resolutionArray = Screen.resolutions;
			bool contains = false;
			for (int i = 0; i < resolutionArray.Length; ++i)
			{
				// Drops an entry only when it repeats the width and height of the entry directly
				// before it, such as one size listed at several refresh rates in a row.
				if (i != 0)
				{
					if (resolutionArray[i].width == resolutionArray[i - 1].width && resolutionArray[i].height == resolutionArray[i - 1].height)
					{
						continue;
					}
				}

				// Keeps only 16:10 and 16:9 sizes. For example, 1920/1080 = 1.777… rounds to 1.78,
				// and 1680/1050 = 1.6.
				float aspectRatio = (float)resolutionArray[i].width / (float)resolutionArray[i].height;
				double roundedAR = Math.Round(aspectRatio, 2);
				if (roundedAR == 1.6 || roundedAR == 1.78)
				{
					resolutions.Add(resolutionArray[i]);
					if (resolutionArray[i].width == currW && resolutionArray[i].height == currH)
					{
						contains = true;
					}
				}
			}

			// If the current window size was filtered out, it is added with the current refresh
			// rate so the list always contains it.
			if (!contains)
			{
				Resolution r = new Resolution();
				r.height = Screen.height;
				r.width = Screen.width;
				r.refreshRate = Screen.currentResolution.refreshRate;
				resolutions.Add(r);
			}

			// Sort
			resolutions.Sort((Resolution i1, Resolution i2) => { return i2.width.CompareTo(i1.width); });
			
			// Shrink our slots to the number of resolutions (from all of them: the list can grow again)
			allResolutionSlots = allResolutionSlots ?? resolutionSlots;
			resolutionSlots = allResolutionSlots;
			// The list is only shrunk, never grown. With more resolutions than slots, only the
			// first slots.Length entries get a label, and SetResolution wraps over the slot count.
			if (resolutionSlots.Length > resolutions.Count)
			{
				Array.Resize(ref resolutionSlots, resolutions.Count);
			}
			
			// Set our slots with contents
			for (int i = 0; i < resolutionSlots.Length; i++)
			{
				// Here only the slot matching the current size is made visible at full alpha. If
				// no slot matches, currentResolution keeps its previous value.
				if (resolutions[i].width == currW)
				{
					if (resolutions[i].height == currH)
					{
						resolutionSlots[i].alpha = 1;
						resolutionSlots[i].gameObject.SetActive(true);
						currentResolution = i;
					}
				}

				resolutionSlots[i].GetComponent<Text>().text = resolutions[i].width + "x" + resolutions[i].height;
			}
		}

		public void SetVolume(float vol)
		{
			// Adjust our config
			API.Settings.GetGeneralConfig().SetVolume(vol);

			// Adjust our music
			API.SoundManager.SetMasterVolume(vol);

			// Update UI text
			SetVolumeText(vol);
		}

		public void SetBrightness(float brightness)
		{
			// Adjust our config
			API.Settings.GetGeneralConfig().SetBrightness(brightness);

			// Set gameplay brightness
			API.CameraEngine.SetBrightness(brightness);

			// Adjust our text
			SetBrightnessText(brightness);
		}

		public void SetVolumeText(float vol)
		{
			// Update UI text
			volumeValue.text = (vol * 100).ToString("N0") + "%";
		}

		public void SetBrightnessText(float value)
		{
			// Update UI text
			brightnessValue.text = (value * 100).ToString("N0") + "%";
		}

		public void SelectResolutionField(bool state)
		{
			resolutionFieldActive = state;

			if (state == true)
			{
				// Opening the row reveals the current slot plus up to two neighbours. Closing it
				// hides every slot except the current one.
				int[] shown = GetShownSlots(resolutionSlots.Length, currentResolution);
				for (int i = 0; i < shown.Length; i++)
				{
					resolutionSlots[shown[i]].gameObject.SetActive(true);
				}

				// Invoke graphic change
				onSelectRow.Invoke();
			}
			else
			{
				for (int i = 0; i < resolutionSlots.Length; i++)
				{
					if (i != currentResolution)
					{
						resolutionSlots[i].gameObject.SetActive(false);
					}
				}
			}
		}

		private void SetResolution(int nr, bool init = false)
		{
			if (nr < 0)
			{
				nr = resolutionSlots.Length - 1;
			}

			if (nr > (resolutionSlots.Length - 1))
			{
				nr = 0;
			}

			// hide all
			for (int i = 0; i < resolutionSlots.Length; i++)
			{
				resolutionSlots[i].gameObject.SetActive(false);
			}

			// show current and neighbours
			int[] shown = GetShownSlots(resolutionSlots.Length, nr);
			for (int i = 0; i < shown.Length; i++)
			{
				if (shown[i] == nr)
				{
					resolutionSlots[shown[i]].alpha = 1;
					resolutionSlots[shown[i]].gameObject.SetActive(true);
				}
				else
				{
					resolutionSlots[shown[i]].alpha = 0.25f;
					if (resolutionFieldActive)
					{
						resolutionSlots[shown[i]].gameObject.SetActive(true);
					}
				}
			}

			// Set resolution
			if (resolutions.Count > nr)
			{
				Resolution res = resolutions[nr];
				Screen.SetResolution(res.width, res.height, Screen.fullScreen);
				currentResolution = nr;
			}

			if (!init)
			{
				// Invoke graphic change
				onValueChange.Invoke();
			}
		}

		public void SelectQualityField(bool state)
		{
			qualityFieldActive = state;

			int current = (int)API.Settings.GetGeneralConfig().GetQuality();

			// The current quality slot stays visible whether the row is open or closed. Only the
			// other slots follow state.
			for (int i = 0; i < qualitySlots.Length; i++)
			{
				if (i != current)
				{
					qualitySlots[i].gameObject.SetActive(state);
				}
			}

			if (state)
			{
				// Invoke graphic change
				onSelectRow.Invoke();
			}
		}

		private void SetQuality(int nr, bool init = false)
		{
			// Quality wraps over three values, 0 to 2. For example, -1 becomes 2 and 3 becomes 0.
			if (nr < 0)
			{
				nr = 2;
			}

			if (nr > 2)
			{
				nr = 0;
			}

			// Set quality
			API.Logic.SetQuality((SettingsQualityMode)nr);

			// show all
			for (int i = 0; i < qualitySlots.Length; i++)
			{
				if (i == nr)
				{
					qualitySlots[i].alpha = 1;
					qualitySlots[i].gameObject.SetActive(true);
				}
				else
				{
					// An unchosen slot is only dimmed here. Whether it is visible is left to
					// SelectQualityField.
					qualitySlots[i].alpha = 0.25f;
				}
			}

			if (!init)
			{
				// Invoke graphic change
				onValueChange.Invoke();
			}
		}

		public void SelectFullscreenField(bool state)
		{
			fullscreenFieldActive = state;

			bool full = Screen.fullScreen;

			if (state)
			{
				// Slot 0 is the "on" label and slot 1 the "off" label, matching SetFullscreen. On
				// close, only the unchosen label is hidden.
				fullscreenSlots[0].gameObject.SetActive(state);
				fullscreenSlots[1].gameObject.SetActive(state);

				// Invoke graphic change
				onSelectRow.Invoke();
			}
			else if (full)
			{
				fullscreenSlots[1].gameObject.SetActive(state);
			}
			else
			{
				fullscreenSlots[0].gameObject.SetActive(state);
			}
		}

		void SetFullscreen(bool state, bool init = false)
		{
			Screen.fullScreen = state;

			if (state)
			{
				fullscreenSlots[0].alpha = 1;
				fullscreenSlots[0].gameObject.SetActive(true);

				fullscreenSlots[1].alpha = 0.25f;
				// During init the unchosen option is hidden. On a user change the row is already
				// open, so the option stays visible.
				if (init)
				{
					fullscreenSlots[1].gameObject.SetActive(false);
				}
			}
			else
			{
				fullscreenSlots[1].alpha = 1;
				fullscreenSlots[1].gameObject.SetActive(true);

				fullscreenSlots[0].alpha = 0.25f;
				if (init)
				{
					fullscreenSlots[0].gameObject.SetActive(false);
				}
			}

			if (!init)
			{
				// Invoke graphic change
				onValueChange.Invoke();
			}
		}

		public void SelectVsyncField(bool state)
		{
			vsyncFieldActive = state;

			int current = API.Logic.GetVsync();

			for (int i = 0; i < vsyncSlots.Length; i++)
			{
				if (i != current)
				{
					vsyncSlots[i].gameObject.SetActive(state);
				}
			}

			if (state)
			{
				// Invoke graphic change
				onSelectRow.Invoke();
			}
		}

		void SetVsync(int nr, bool init = false)
		{
			if (nr < 0)
			{
				nr = 2;
			}

			if (nr > 2)
			{
				nr = 0;
			}

			API.Logic.SetVsync((SettingsVSyncOptions)nr);

			for (int i = 0; i < vsyncSlots.Length; i++)
			{
				if (i == nr)
				{
					vsyncSlots[i].alpha = 1;
					vsyncSlots[i].gameObject.SetActive(true);
				}
				else
				{
					vsyncSlots[i].alpha = 0.25f;
				}
			}

			if (!init)
			{
				// Invoke graphic change
				onValueChange.Invoke();
			}
		}

		public void SelectVibrationField(bool state)
		{
			vibrationFieldActive = state;

			// current is 1 when vibration is on, but slot 0 is the "on" label. So when current is
			// 0 (off), slot 0 is the one hidden on close.
			int current = API.Settings.GetGeneralConfig().GetVibration() ? 1 : 0;

			if (state)
			{
				vibrationSlots[0].gameObject.SetActive(state);
				vibrationSlots[1].gameObject.SetActive(state);

				// Invoke graphic change
				onSelectRow.Invoke();
			}
			else if (current == 0)
			{
				vibrationSlots[0].gameObject.SetActive(state);
			}
			else
			{
				vibrationSlots[1].gameObject.SetActive(state);
			}
		}

		void SetVibration(bool state, bool init = false)
		{
			API.Settings.GetGeneralConfig().SetVibration(state);

			if (state)
			{
				vibrationSlots[0].alpha = 1;
				vibrationSlots[0].gameObject.SetActive(true);

				vibrationSlots[1].alpha = 0.25f;
				if (init)
				{
					vibrationSlots[1].gameObject.SetActive(false);
				}
				else
				{
					// A user switching vibration on gets a short pulse. Init does not trigger one.
					StartCoroutine(ShortVibration());
				}
			}
			else
			{
				vibrationSlots[1].alpha = 1;
				vibrationSlots[1].gameObject.SetActive(true);

				vibrationSlots[0].alpha = 0.25f;
				if (init)
				{
					vibrationSlots[0].gameObject.SetActive(false);
				}
			}

			if (!init)
			{
				// Invoke graphic change
				onValueChange.Invoke();
			}
		}

		IEnumerator ShortVibration()
		{
			InputHandler.VibrateRAW(0.5f);
			// Vibrates at 0.5 for 0.2 seconds. Realtime is used so the pulse ends even when
			// timeScale is 0.
			yield return new WaitForSecondsRealtime(0.2f);
			InputHandler.VibrationStop();
		}

		public void SelectLanguageField(bool state)
		{
			languageFieldActive = state;

			int current = API.LocalizationManager.GetCurrentLangByMatrix();

			if (state)
			{
				int[] shown = GetShownSlots(languageSlots.Length, current);
				for (int i = 0; i < shown.Length; i++)
				{
					languageSlots[shown[i]].gameObject.SetActive(true);
				}

				// Invoke graphic change
				onSelectRow.Invoke();
			}
			else
			{
				for (int i = 0; i < languageSlots.Length; i++)
				{
					if (i != current)
					{
						languageSlots[i].gameObject.SetActive(false);
					}
				}
			}
		}

		void SetLanguage(int nr, bool init = false)
		{
			if (nr < 0)
			{
				nr = languageSlots.Length - 1;
			}

			if (nr > (languageSlots.Length - 1))
			{
				nr = 0;
			}

			// The row index is mapped through the localization matrix to a language before it is
			// applied.
			API.LocalizationManager.SetLanguage(API.LocalizationManager.GetLangByMatrixInd(nr));

			// hide all
			for (int i = 0; i < languageSlots.Length; i++)
			{
				languageSlots[i].gameObject.SetActive(false);
			}

			// show current and neighbours
			int[] shown = GetShownSlots(languageSlots.Length, nr);
			for (int i = 0; i < shown.Length; i++)
			{
				if (shown[i] == nr)
				{
					languageSlots[shown[i]].alpha = 1;
					languageSlots[shown[i]].gameObject.SetActive(true);
				}
				else
				{
					languageSlots[shown[i]].alpha = 0.25f;
					if (languageFieldActive)
					{
						languageSlots[shown[i]].gameObject.SetActive(true);
					}
				}
			}

			if (!init)
			{
				// Invoke graphic change
				onValueChange.Invoke();
			}
		}

		/// <summary>
		/// Returns up to three adjacent indices around nr, moved inward at the ends. With size 5:
		/// nr 0 gives 0,1,2; nr 4 gives 2,3,4; nr 2 gives 1,2,3. With size 2 both indices are
		/// returned, with size 1 only nr, and with size 0 the result is null.
		/// </summary>
		private int[] GetShownSlots(int size, int nr)
		{
			int[] shown = null;
			if (size >= 3)
			{
				shown = new int[3];
				if (nr == 0)
				{
					shown[0] = nr;
					shown[1] = nr + 1;
					shown[2] = nr + 2;
				}
				else if (nr == size - 1)
				{
					shown[0] = nr - 2;
					shown[1] = nr - 1;
					shown[2] = nr;
				}
				else
				{
					shown[0] = nr - 1;
					shown[1] = nr;
					shown[2] = nr + 1;
				}
				return shown;
			}
			else if (size == 2)
			{
				shown = new int[2];
				if (nr == 0)
				{
					shown[0] = nr;
					shown[1] = nr + 1;
				}
				else
				{
					shown[0] = nr - 1;
					shown[1] = nr;
				}
				return shown;
			}
			else if (size == 1)
			{
				shown = new int[1];
				shown[0] = nr;
				return shown;
			}
			return shown;
		}

		public void ResetToDefault()
		{
			SetVolume(1);
			SetBrightness(0.5f);

			// Index 0 is the widest size, because the list is sorted widest first.
			SetResolution(0);
			SelectResolutionField(false);

			SetFullscreen(false, true);

			// Controls
			screenControls.SetKeyboardLayout(false, true);

			// Quality and vsync are set through API.Logic directly, without slot updates. The
			// closing OnEnable re-reads every value and redraws all rows.
			API.Logic.SetQuality(SettingsQualityMode.Medium);
			SelectQualityField(false);

			API.Logic.SetVsync(SettingsVSyncOptions.vSync60fps);
			SelectVsyncField(false);

			SetVibration(true, true);

			API.Settings.GetGeneralConfig().SetAutomaticSettings(false);

			OnEnable();
		}

		private bool IsLanguageSupportedPlatform()
		{
			// The language row appears on any platform other than Steam, PlayStation and Xbox One.
			return !(API.Logic.GetPlatform() == Platform.Steam || API.Logic.GetPlatform() == Platform.PlayStation || API.Logic.GetPlatform() == Platform.XboxOne);
		}

		private bool IsGamePadAttached()
		{
			// Any target controller other than Keyboard counts as a gamepad.
			return !(API.UIManager.GetUXScreen().GetTargetController() == TargetController.Keyboard);
		}
	}
}
