/*
 * Drives the save-game picker in the pause menu. When enabled it refreshes the save-point list
 * from the save manager, shows one slot per save point and selects the latest one. Left/right menu
 * swipes move the selection while the screen is flagged active. Only the selected slot is filled
 * with its data, and that slot's screenshot and timestamp are mirrored into the shared preview
 * image and date text.
 */
using System.Collections;
using Alvitec.FarLoneSails.SaveGame;
using UnityEngine;
using UnityEngine.UI;

namespace Alvitec.FarLoneSails
{
	public sealed class UISaveGame : MonoBehaviour
	{
		#region Fields
		#region Serialized
		[Header("References")]
		[SerializeField] private Image imageScreenshot;
		[SerializeField] private Text dateField;
		[SerializeField] private UISaveGameSlot[] slots;

		[SerializeField] private UnityEngine.Events.UnityEvent onSelectSaveGame;
		#endregion
		private int selectedSlot = 0;
		/// <summary>
		/// Set from outside through SelectionScreenSelected; swipes in Update are ignored while
		/// this is false.
		/// </summary>
		private bool selectionScreenActive;

		private SaveGame.SaveData[] data;
		private SaveGame.SaveData singleData;
		#endregion
		#region Unity Event Functions
		private void OnEnable()
		{
			StartCoroutine(UpdateSlots());
		}

		private void Update()
		{
			if(selectionScreenActive) {
				if(InputHandler.MenuRightSwipe()) {
					SelectSlot(selectedSlot + 1);
				}

				if(InputHandler.MenuLeftSwipe()) {
					SelectSlot(selectedSlot - 1);
				}
			}
		}
		#endregion
		#region Public Methods
		public void SelectionScreenSelected(bool state)
		{
			selectionScreenActive = state;
		}
		#endregion
		#region Private Methods
		/// <summary>
		/// Waits for the save list to reload only when the save manager reports it dirty, so the
		/// array read below is current.
		/// </summary>
		private IEnumerator UpdateSlots()
		{
			bool isDirty = API.SaveManager.IsSavePointListDirty();
			if(isDirty) {
				yield return StartCoroutine(API.SaveManager.LoadSavePoints());
			}

			data = API.SaveManager.GetSavePoints();
			// Shows one slot per save point; save points beyond the slot array get no slot.
			for(int i = 0; i < data.Length; i++) {
				if(slots.Length - 1 < i) continue;
				if(slots[i] == null) continue;

				slots[i].gameObject.SetActive(true);
				// Marks the slot dirty so its next FillData re-reads the screenshot and date
				// instead of keeping cached ones.
				if(isDirty) {
					slots[i].SetDirty();
				}
			}

			SelectSlot(API.SaveManager.GetLatestSavePointIndex());
		}

		public void DeactivateAllSlots()
		{
			for(int i = 0; i < slots.Length; i++) {
				if(slots[i] == null) continue;

				slots[i].gameObject.SetActive(false);
			}
		}

		private void SelectSlot(int slot)
		{
			// Wraps around: with 3 saves, -1 becomes 2 and 3 becomes 0. Only these two
			// out-of-range values are wrapped.
			if(slot < 0) {
				slot = data.Length - 1;
			}
			else if(slot == data.Length) {
				slot = 0;
			}

			for(int i = 0; i < data.Length; i++) {
				if(slots.Length - 1 < i) continue;

				if(i == slot) {
					// Slot data is filled only when the slot is selected, so screenshots are
					// decoded on demand.
					slots[i].FillData(data[i]);
					selectedSlot = i;
					imageScreenshot.sprite = slots[i].GetSprite();
					dateField.text = slots[i].GetDate().ToShortTimeString() + " - " + slots[i].GetDate().ToShortDateString();
					slots[i].OnSelect(true);
				}
				else {
					slots[i].OnSelect(false);
				}
			}

			onSelectSaveGame.Invoke();
		}

		/// <summary>
		/// Closes the pause screen before loading the save held by the currently selected slot.
		/// </summary>
		public void Load()
		{
			API.UIManager.GetPauseScreen().OnPauseOff();
			slots[selectedSlot].Load();
		}
		#endregion
	}
}
