/*
 * Represents one save point in the picker. The slot caches the save data it was given, decodes its
 * screenshot into a sprite and keeps its date, and it reuses this cache until SetDirty forces a
 * reload. Selection is shown by raising the canvas group to full alpha and restoring the starting
 * alpha otherwise. Helpers rewire the slot's UI navigation links, and Load passes the cached save
 * to the save manager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Alvitec.FarLoneSails.SaveGame;

namespace Alvitec.FarLoneSails
{
	public sealed class UISaveGameSlot : MonoBehaviour
	{
		#region Fields
		#region Serialized
		[Header("References")]
		[SerializeField] private CanvasGroup canvansGroup;
		#endregion

		private DateTime date;
		/// <summary>
		/// Starts dirty so the first FillData always loads.
		/// </summary>
		private bool isDirty = true;

		private Selectable selectable;
		private Navigation navigation;

		private SaveGame.SaveData saveData;
		private Texture2D texture;
		private Sprite sprite;

		private float startCanvasGroupAlpha;
		#endregion
		#region Unity Event Functions
		private void Awake()
		{
			selectable = GetComponent<Selectable>();
			// Remembered so deselecting returns the slot to its authored alpha.
			startCanvasGroupAlpha = canvansGroup.alpha;
			// One texture per slot, reused for every screenshot; LoadImage replaces its size with
			// that of the decoded image.
			texture = new Texture2D(667, 371);
		}
		#endregion
		#region Public Methods
		public Selectable GetSelectable()
		{
			return selectable;
		}

		public void OnSelect(bool state)
		{
			if(state) {
				canvansGroup.alpha = 1f;
			}
			else {
				canvansGroup.alpha = startCanvasGroupAlpha;
			}
		}

		public Sprite GetSprite()
		{
			return sprite;
		}

		public void SetNavigationUp(Selectable target)
		{
			// Navigation is a struct, so it is copied, changed and assigned back; changing the
			// copy alone would have no effect.
			navigation = selectable.navigation;
			navigation.selectOnUp = target;
			selectable.navigation = navigation;
		}

		public void SetNavigationDown(Selectable target)
		{
			navigation = selectable.navigation;
			navigation.selectOnDown = target;
			selectable.navigation = navigation;
		}

		public void SetNavigationLeft(Selectable target)
		{
			navigation = selectable.navigation;
			navigation.selectOnLeft = target;
			selectable.navigation = navigation;
		}

		public void SetNavigationRight(Selectable target)
		{
			navigation = selectable.navigation;
			navigation.selectOnRight = target;
			selectable.navigation = navigation;
		}

		public void SetDirty()
		{
			isDirty = true;
		}

		public void FillData(SaveGame.SaveData data)
		{
			// Keeps the cached sprite and date when data is already present and no reload was
			// requested.
			if(saveData != null && !isDirty) {
				return;
			}

			saveData = data;

			if(saveData != null) {
				// The save date is stored as ticks.
				date = new DateTime(saveData.Date);

				int length = data.ScreenshotLength;
				byte[] screenshot = new byte[length];
				// Copies the screenshot byte by byte through the save data's accessor.
				for(int i = 0; i < screenshot.Length; i++) {
					screenshot[i] = data.GetScreenshot(i);
				}

				texture.LoadImage(screenshot);
				// Sprite covers the whole texture with its pivot at the bottom-left corner.
				sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);

				// Only cleared after real data was loaded; a null save leaves the slot dirty.
				isDirty = false;
			}
		}

		public DateTime GetDate()
		{
			return date;
		}

		public void Load()
		{
			if(saveData != null) {
				API.SaveManager.LoadFromLogic(saveData, false);
			}
		}
		#endregion
	}
}
