/*
 * Backs a developer settings screen. On enable it copies the current demo, music, saving-icon,
 * debugger, frame-rate and physics-step settings into its toggles and dropdowns, and the public
 * setters write changes back. SyncFromWeb downloads a zip of save points from a serialized URL and
 * unpacks it into the save data folder. It then flags the save list dirty so the save picker
 * reloads. DeleteAllSavePoints removes every save point and hides the picker slots.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using UnityEngine.UI;

namespace Alvitec.FarLoneSails
{
	public sealed class UIScreenDevSettings : MonoBehaviour
	{
		#region Fields
		#region Serialized
		[Header("Settings")]
		[SerializeField] private string webSavePoints;
		[SerializeField] private Text textSyncDone;
		
		[SerializeField] private Toggle fieldMusicOn;
		[SerializeField] private Toggle fieldSaveGameIconOn;
		[SerializeField] private Toggle fieldDebuggerOn;
		[SerializeField] private Toggle fieldAutomaticRestart;
		[SerializeField] private Dropdown fieldFrameRate;
		[SerializeField] private Dropdown fieldFixedDeltaTime;

		[SerializeField] private UISaveGame uiSaveGame;
		#endregion
		#endregion
		#region Unity Event Functions
		#region Public Methods
		public void OnEnable()
		{
			fieldAutomaticRestart.isOn = API.Settings.GetDemoConfig().GetAutomaticRestart();
			fieldMusicOn.isOn = API.Settings.GetGeneralConfig().GetMusicOn();
			fieldSaveGameIconOn.isOn = API.Settings.GetGeneralConfig().GetSavingImgOn();
			fieldDebuggerOn.isOn = API.Debugger.IsOn();

			// Maps the frame rate to dropdown entries 0, 30 and 60; any other rate leaves the
			// dropdown unchanged.
			switch(API.Logic.GetTargetFrameRate()) {
				case 0:
					fieldFrameRate.value = 0;
					break;
				case 30:
					fieldFrameRate.value = 1;
					break;
				case 60:
					fieldFrameRate.value = 2;
					break;
			}

			float value = API.Logic.GetFixedDeltaTime();
			// Exact float comparison against the same quotients SetFixedDeltaTime uses; a step
			// matching none of them leaves the dropdown as it was.
			if(value == (1 / 60f)) { fieldFixedDeltaTime.value = 0; }
			if(value == (1 / 50f)) { fieldFixedDeltaTime.value = 1; }
			if(value == (1 / 30f)) { fieldFixedDeltaTime.value = 2; }
		}

		public void SetAutomaticRestart(bool state)
		{
			API.Settings.GetDemoConfig().SetAutomaticRestart(state);
		}

		public void SetFramerate(int nr)
		{
		}

		public void SetFixedDeltaTime(int nr)
		{
			// An index outside 0 to 2 passes 0 to the logic.
			float value = 0;

			switch(nr) {
				case 0:
					value = 1 / 60f;
					break;
				case 1:
					value = 1 / 50f;
					break;
				case 2:
					value = 1 / 30f;
					break;
			}

			API.Logic.SetFixedDeltaTime(value);
		}

		public void SetDebuggerOn(bool state)
		{
			API.Debugger.SetOn(state);
		}

		public void SetMusicOn(bool state)
		{
			API.Settings.GetGeneralConfig().SetMusicOn(state);
			API.SoundManager.SetMusicMute(!state);
		}

		public void SetShowSaveGameIcon(bool state)
		{
			API.Settings.GetGeneralConfig().SetSavingImgOn(state);
		}

		private IEnumerator Download(string url)
		{
			textSyncDone.text = "START DOWNLOADING..";
			using WWW www = new WWW(url);
			yield return www;

			if(www.isDone && string.IsNullOrEmpty(www.error)) {
				byte[] bytes = www.bytes;

				// Only the last path segment names the file: an absolute path "/dir/saves.zip"
				// gives "saves.zip", placed in the save data folder.
				Uri uri = new Uri(url);
				string filename = Path.GetFileName(uri.AbsolutePath);
				string path = API.SaveManager.GetDataPath() + "/" + filename;

				// The downloaded bytes are unpacked from memory; the path only supplies the target
				// directory, and a file with that name is then deleted if present.
				UnzipFromStream(bytes, path);
				File.Delete(path);
				textSyncDone.text = "DONE!";
				// Marking the list dirty makes the save picker reload save points the next time it
				// is enabled.
				API.SaveManager.SetSavePointListDirty();

				API.UIManager.GetPauseScreen().CheckSaveGames();
			}
			else {
				textSyncDone.text = "DOWNLOAD FAILED!";
			}
		}

		public void UnzipFromStream(byte[] data, string filePath)
		{
			// Entry names in the archive are decoded as UTF-8.
			ZipConstants.DefaultCodePage = Encoding.UTF8.CodePage;

			string directory = Path.GetDirectoryName(filePath);

			using(ZipInputStream stream = new ZipInputStream(new MemoryStream(data))) {
				ZipEntry entry;
				while((entry = stream.GetNextEntry()) != null) {
					string directoryInZip = Path.GetDirectoryName(entry.Name);
					string filename = Path.GetFileName(entry.Name);

					// Entries whose resolved path lands outside the target directory, such as
					// "../x", are skipped.
					if(!IsInsideDirectory(directory, Path.Combine(directory, entry.Name))) {
						continue;
					}

					// Creates folders for nested entries; an entry with no file name is only a
					// folder and writes nothing.
					if(directoryInZip.Length > 0) {
						string targetDirectory = Path.Combine(directory, directoryInZip);
						Directory.CreateDirectory(targetDirectory);
					}

					if(filename != String.Empty) {
						string fullpath = Path.Combine(directory, entry.Name);
						using(FileStream output = File.Create(fullpath)) {
							int size = 2048;
							byte[] buffer = new byte[size];

							// Copies the current entry in 2048-byte chunks until Read returns 0 at
							// the end of that entry.
							while(true) {
								size = stream.Read(buffer, 0, buffer.Length);
								if(size > 0) {
									output.Write(buffer, 0, size);
								} else {
									break;
								}
							}
						}
					}
				}
			}
		}

		private static bool IsInsideDirectory(string baseDirectory, string path)
		{
			char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
			// A trailing separator is added to both paths so that "/data2" does not count as
			// inside "/data"; an empty base means the current directory.
			string basePath = Path.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory).TrimEnd(separators) + Path.DirectorySeparatorChar;
			string fullPath = Path.GetFullPath(path).TrimEnd(separators) + Path.DirectorySeparatorChar;
			return fullPath.StartsWith(basePath, StringComparison.Ordinal);
		}
		#endregion
		#region Sync Buttons
		public void SyncFromWeb()
		{
			StartCoroutine(Download(webSavePoints));
		}

		public void DeleteAllSavePoints()
		{
			API.SaveManager.DeleteAllSavePoints();
			API.UIManager.GetPauseScreen().CheckSaveGames();
			uiSaveGame.DeactivateAllSlots();
		}
		#endregion
		#endregion
	}
}
