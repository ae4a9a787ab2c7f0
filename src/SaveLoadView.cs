/*
 * Drives a save/load menu. Show records whether slot clicks save or load and refreshes the labels,
 * and SaveSystemActon carries out that action for a slot index. A save registers this view as an
 * event in progress until the save callback refreshes the list and clears it. Clicks made while
 * any event is in progress are ignored. A load first restores normal time scale and toggles the
 * main menu.
 */
namespace LostInBardo
{
	using System.Collections.Generic;
	using System.Linq;

	using UnityEngine;
	using UnityEngine.UI;

	public class SaveLoadView : MonoBehaviour
	{
		public enum Mode
		{
			Save,
			Load
		}

		[SerializeField]
		private Text _autosave;

		[SerializeField]
		private List<Text> _saveButtons = null;
		private List<SaveFile> _cachedSaves;

		/// <summary>
		/// Filled slot label: the name on one line, then the date in small rich-text size.
		/// </summary>
		private const string _saveName = "{0}\n<size=4>({1})</size>";
		private const string _emptyText = "---- Empty ----";
		private const string _autosaveText = "Autosave";
		private const string _saveText = "Save file ";

		private Mode _currentMode;

		public void SaveSystemActon(int i)
		{
			if (InterfaceManager.Instance.EventInProgress)
				{ return; }

			// Index 0 or below maps to the autosave; a positive index becomes the save name, so 3
			// gives "3".
			var saveName = (i > 0) ? i.ToString() : "autosave";

			switch (_currentMode)
			{
				case Mode.Save:
					InterfaceManager.Instance.AddEventInProgress(this);
					SaveSystem.Instance.Save(true, saveName, () => { UpdateSaveList(); InterfaceManager.Instance.RemoveEventInProgress(this); });
					break;
				case Mode.Load:
					Time.timeScale = 1.0f;
					InterfaceManager.Instance.ToggleMainMenu();
					SaveSystem.Instance.Load(saveName);
					break;
			}
		}

		public void Show(Mode mode)
		{
			_currentMode = mode;

			UpdateSaveList();
		}

		public void UpdateSaveList()
		{
			_cachedSaves = SaveSystem.Instance.GetSavesList();

			foreach (var button in _saveButtons)
			{
				button.text = _emptyText;
			}

			// Names that don't parse give 0 and are skipped, as are numbers beyond the button
			// count.
			foreach (var save in _cachedSaves.Where(save => save.Name != "autosave" && save.Scenes.Any()))
			{
				if (save.Scenes.Count == 0) { continue; }

				int number;
				int.TryParse(save.Name, out number);

				// number is one based
				if (number > 0 && _saveButtons.Count > number - 1)
				{
					_saveButtons[number - 1].text = string.Format(_saveName, (_saveText + number), save.Date);
				}
			}

			if (_autosave == null) { return; }

			var saveAuto = SaveSystem.Instance.Autosave;

			if (saveAuto != null && saveAuto.Scenes.Count > 0)
			{
				_autosave.text = (saveAuto != null) ? string.Format(_saveName, _autosaveText, saveAuto.Date) : _autosaveText;
			}
			else
			{
				_autosave.text = _autosaveText;
			}
		}
	}
}
