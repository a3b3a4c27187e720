/*
 * Shows the controls help panel matching the active input device. With a keyboard and French as
 * the game language, it also offers a two-option keyboard layout field. Toggling that field stores
 * the AZERTY setting, remaps input and swaps the walk and jump icons. Focus goes to the layout
 * field when it is shown and to the back button otherwise. Focus changes are reported through
 * SelectKeyboardLayoutField, and while the field is focused any horizontal swipe flips the layout.
 */
using UnityEngine;

namespace Alvitec.FarLoneSails
{
	public sealed class UIScreenControls : MonoBehaviour
	{
		#region Fields
		#region Serialized
		[Header("Settings")]
		[SerializeField] private GameObject panelKeyboard;
		[SerializeField] private GameObject panelXbox;
		[SerializeField] private GameObject panelPs4;
		[SerializeField] private CanvasGroup backButton;
		[Header("Azerty Settings")]
		[SerializeField] private GameObject keyboardLayoutPanel;
		[SerializeField] private CanvasGroup[] keyboardLayoutSlots;
		[SerializeField] private GameObject walkNormal;
		[SerializeField] private GameObject walkAzerty;
		[SerializeField] private GameObject jumpNormal;
		[SerializeField] private GameObject jumpAzerty;
		#endregion

		private bool keyboardLayoutFieldActive;
		#endregion
		#region Unity Event Functions
		private void OnEnable()
		{
			// Clears the current selection before one of the branches below picks a new target.
			API.UIManager.GetPauseScreen().SelectObject(null);

			panelKeyboard.SetActive(false);
			panelXbox.SetActive(false);
			panelPs4.SetActive(false);

			switch(API.UIManager.GetUXScreen().GetTargetController()) {
				case TargetController.Keyboard:
					panelKeyboard.SetActive(true);

					// The layout choice is only offered for French; every other language is forced
					// to the non-AZERTY icons without changing the stored setting.
					if(API.Settings.GetGeneralConfig().GetLanguage() == SystemLanguage.French) {
						keyboardLayoutPanel.SetActive(true);
						SetKeyboardLayout(API.Settings.GetGeneralConfig().GetAzertyLayout());
						API.UIManager.GetPauseScreen().SelectObject(keyboardLayoutPanel);
					}
					else {
						keyboardLayoutPanel.SetActive(false);
						SwitchToAzerty(false);
						SelectBackButton();
					}
					break;
				case TargetController.Xbox:
					panelXbox.SetActive(true);
					SelectBackButton();
					break;
				case TargetController.Playstation:
					panelPs4.SetActive(true);
					SelectBackButton();
					break;
			}
		}

		private void Update()
		{
			bool right = InputHandler.MenuRightSwipe();
			bool left = InputHandler.MenuLeftSwipe();

			if(keyboardLayoutFieldActive) {
				// There are only two layouts, so either direction just flips the stored value.
				if(right || left) {
					SetKeyboardLayout(!API.Settings.GetGeneralConfig().GetAzertyLayout());
				}
			}
		}
		#endregion
		#region Public Methods
		/// <summary>
		/// When focused, both options are visible. When unfocused, the option not in use is hidden:
		/// slot 0 is the AZERTY entry and slot 1 the other, so with AZERTY on, slot 1 is hidden.
		/// </summary>
		public void SelectKeyboardLayoutField(bool state)
		{
			keyboardLayoutFieldActive = state;

			bool azerty = API.Settings.GetGeneralConfig().GetAzertyLayout();

			if(state) {
				keyboardLayoutSlots[0].gameObject.SetActive(state);
				keyboardLayoutSlots[1].gameObject.SetActive(state);
			}
			else {
				if(azerty) {
					keyboardLayoutSlots[1].gameObject.SetActive(state);
				}
				else {
					keyboardLayoutSlots[0].gameObject.SetActive(state);
				}
			}
		}

		/// <summary>
		/// Stores the choice, then highlights the chosen slot at full alpha and dims the other to
		/// 0.25; with init set, the dimmed slot is hidden as well.
		/// </summary>
		public void SetKeyboardLayout(bool state, bool init = false)
		{
			API.Settings.GetGeneralConfig().SetAzertyLayout(state);
			SwitchToAzerty(state);

			if(state) {
				keyboardLayoutSlots[0].alpha = 1f;
				keyboardLayoutSlots[0].gameObject.SetActive(true);
				keyboardLayoutSlots[1].alpha = 0.25f;

				if(init) {
					keyboardLayoutSlots[1].gameObject.SetActive(false);
				}
			}
			else {
				keyboardLayoutSlots[1].alpha = 1f;
				keyboardLayoutSlots[1].gameObject.SetActive(true);
				keyboardLayoutSlots[0].alpha = 0.25f;

				if(init) {
					keyboardLayoutSlots[0].gameObject.SetActive(false);
				}
			}
		}
		#endregion
		#region Private Methods
		/// <summary>
		/// Remaps input first so the controls match the icons shown, then collects garbage after
		/// the switch.
		/// </summary>
		private void SwitchToAzerty(bool state)
		{
			InputHandler.RemapControls();

			walkNormal.SetActive(!state);
			walkAzerty.SetActive(state);

			jumpNormal.SetActive(!state);
			jumpAzerty.SetActive(state);

			API.Logic.CollectGarbage();
		}

		private void SelectBackButton()
		{
			API.UIManager.GetPauseScreen().SelectObject(backButton.gameObject);
			backButton.alpha = 1f;
		}
		#endregion
	}
}
