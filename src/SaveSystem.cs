/*
 * Keeps every save slot in memory and persists them to PlayerPrefs as JSON. Save captures the
 * player, the shared variables, the inventory and every Saveable in the active scene into the
 * autosave slot, or into a named slot built from the autosave, and can start a coroutine that
 * serializes a copy over several frames. Awake reads the stored slots back into the same _saveList
 * dictionary, skipping files from another major or minor version. Load switches to the saved scene
 * and restores the player, while LoadCurrentScene pushes the stored values into the objects of
 * whichever scene is active. LatestSave picks among slots using _newGameDate and _currentSave.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using NiceJson;

namespace LostInBardo {
	public class SaveSystem : MonoBehaviour {
		/// <summary>
		/// Set in Awake; callers reach the system through this static field.
		/// </summary>
		public static SaveSystem Instance;
		/// <summary>
		/// Used both as the animator parameter and as the name of the GameObject that Awake looks
		/// up for the save icon.
		/// </summary>
		public const string SaveIconAnimatorParameter = "SaveIcon";
		public const string AutosaveKey = "autosave";
		public const string CommonSceneKey = "Common";

		/// <summary>
		/// Separates slot keys in the "saves" PlayerPrefs list and the parts of the stored version
		/// string.
		/// </summary>
		private const char ListSplit = '|';

		private const string Saveslist = "saves";
		private const string NewGameStartKey = "NewGameStarted";
		private const string CurrentSaveKey = "CurrentSave";
		private const string SavePrefixKey = "savefile_";

		private const string SaveNameKey = "saveName";
		private const string SaveDateKey = "date";
		private const string NameKey = "name";
		private const string DataKey = "data";
		private const string MetaKey = "meta";
		private const string SceneNameKey = "sceneName";
		private const string SceneItemsDataKey = "sceneItemData";
		private const string InventoryDataKey = "inventoryData";
		private const string ItemsDataKey = "itemsData";
		private const string LastSceneKey = "lastScene";
		private const string LastPosKey = "lastPos";
		private const string LastScaleKey = "lastScale";
		private const string LastOutfitKey = "lastOutfit";
		private const string PlayerAnimatorStateKey = "playerAnimatorState";
		private const string EnabledKey = "enabled";
		private const string PosKey = "pos";
		private const string ScaleKey = "scale";
		private const string RotKey = "rot";
		private const string IntsKey = "ints";
		private const string FloatsKey = "floats";
		private const string BoolsKey = "bools";
		private const string StrsKey = "strs";
		private const string BoolArraysKey = "boolArrays";
		private const string VersionKey = "version";

		/// <summary>
		/// Every slot by save name; the autosave entry is added in Awake if no stored file supplied
		/// it.
		/// </summary>
		private readonly Dictionary<string, SaveFile> _saveList = new Dictionary<string, SaveFile>();
		/// <summary>
		/// The running write coroutine per slot, so a newer write of the same slot can stop the
		/// older one.
		/// </summary>
		private readonly Dictionary<string, Coroutine> _writes = new Dictionary<string, Coroutine>();
		/// <summary>
		/// Slots dated before this moment are ignored by LatestSave; DeleteAutosave moves it
		/// forward.
		/// </summary>
		private DateTime _newGameDate;
		private SaveFile _currentSave;
		private VersionInfo _versionInfo;
		private Animator _saveIcon;

		/// <summary>
		/// The setter adds the autosave entry when absent and replaces it otherwise, so it never
		/// throws on a missing key.
		/// </summary>
		public SaveFile Autosave {
			get { return _saveList.ContainsKey(AutosaveKey) ? _saveList[AutosaveKey] : null; }
			set {
				if (!_saveList.ContainsKey(AutosaveKey)) {
					_saveList.Add(AutosaveKey, value);
				}
				else {
					_saveList[AutosaveKey] = value;
				}
			}
		}

		/// <summary>
		/// Keeps slots dated at or after both the new-game start and the current save, then takes
		/// the newest. Example: new game at 10:00, current save at 11:00, slots at 9:00, 11:30 and
		/// 12:00 give the 12:00 slot. With no match, FirstOrDefault yields a default pair whose
		/// Value is null.
		/// </summary>
		public SaveFile LatestSave => _saveList.Where(pair =>
			pair.Value.Date >= _newGameDate && (_currentSave == null || pair.Value.Date >= _currentSave.Date)).OrderByDescending(pair => pair.Value.Date).FirstOrDefault().Value;

		public List<SaveFile> GetSavesList() {
			return _saveList.Values.ToList();
		}

		/// <summary>
		/// Empties the autosave and moves the new-game date to now, so every older slot drops out
		/// of LatestSave; the date is persisted so this holds after a restart.
		/// </summary>
		public void DeleteAutosave() {
			_saveList[AutosaveKey] = new SaveFile();
			_newGameDate = DateTime.Now;
			PlayerPrefs.SetString(NewGameStartKey, _newGameDate.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Without a name the autosave slot is written; a named slot is rebuilt from the autosave
		/// first, so scenes captured only in the autosave are carried into it. The callback runs
		/// after the write when writeSaveFile is true, otherwise at once.
		/// </summary>
		public void Save(bool writeSaveFile = false, string saveName = null, Action callback = null) {
			saveName = saveName ?? AutosaveKey;

			if (!_saveList.ContainsKey(saveName)) {
				_saveList.Add(saveName, new SaveFile());
			}

			if (saveName != AutosaveKey) {
				_saveList[saveName] = new SaveFile(Autosave);
			}

			SaveFile sceneToSave = _saveList[saveName];
			string currentSaveName = SceneManager.GetActiveScene().name;
			// Scenes whose name contains "MainScene" leave LastScene as it was, so loading returns
			// to the last other scene.
			if (!currentSaveName.Contains("MainScene")) {
				sceneToSave.LastScene = currentSaveName;
			}
			sceneToSave.Date = DateTime.Now;
			sceneToSave.Name = saveName;
			sceneToSave.LastPosition = PlayerController.Instance.transform.position;
			sceneToSave.LastScale = PlayerController.Instance.transform.localScale;
			sceneToSave.PlayerAnimatorStateHash = PlayerController.Instance.Animator.GetCurrentAnimatorStateInfo(0).fullPathHash.ToString();
			sceneToSave.OutfitAnimator = PlayerController.Instance.LastOutfit;

			List<SaveValues> sceneSaveData = new List<SaveValues>();
			// FindObjectsOfTypeAll also returns inactive objects and assets; assets have no scene
			// name, so the check limits capture to objects in loaded scenes.
			Resources.FindObjectsOfTypeAll<Saveable>().ToList().ForEach(saveable => {
				if (saveable == null || string.IsNullOrEmpty(saveable.gameObject.scene.name)) {
					return;
				}
				SaveValues saveValues = saveable.OnSave();

				if (saveValues != null) {
					saveValues.Enabled = saveable.gameObject.activeSelf;
					saveValues.Position = saveable.gameObject.transform.localPosition;
					saveValues.Rotation = saveable.gameObject.transform.localRotation;
					saveValues.Scale = saveable.gameObject.transform.localScale;

					// Saveables sharing a name collapse into one entry: the first keeps its
					// enabled flag and transform, and later ones only pass their keyed values to
					// that entry's Add methods. Their Enabled and transform are set above, but
					// those values are not used when merging.
					SaveValues savedObject = sceneSaveData.Find(values => values.Name == saveValues.Name);
					if (savedObject == null) {
						sceneSaveData.Add(saveValues);
					}
					else {
						if (saveValues.BoolArrays != null) {
							foreach (KeyValuePair<string, Boolean[]> value in saveValues.BoolArrays) {
								savedObject.AddBoolArray(value.Key, value.Value);
							}
						}
						if (saveValues.Bools != null) {
							foreach (KeyValuePair<string, Boolean> value in saveValues.Bools) {
								savedObject.AddBool(value.Key, value.Value);
							}
						}
						if (saveValues.Integers != null) {
							foreach (KeyValuePair<string, Int32> value in saveValues.Integers) {
								savedObject.AddInt(value.Key, value.Value);
							}
						}
						if (saveValues.Floats != null) {
							foreach (KeyValuePair<string, Single> value in saveValues.Floats) {
								savedObject.AddFloat(value.Key, value.Value);
							}
						}
						if (saveValues.Strings != null) {
							foreach (KeyValuePair<string, string> value in saveValues.Strings) {
								savedObject.AddString(value.Key, value.Value);
							}
						}
					}
				}
			});

			// Reserves the scene key; its list is filled in after the inventory is captured.
			if (!sceneToSave.Scenes.ContainsKey(currentSaveName)) {
				sceneToSave.Scenes.Add(currentSaveName, null);
			}

			// The shared variables live under the Common scene in a single entry named
			// "Variables"; LoadCurrentScene looks it up by that name, so an older entry is removed
			// before the new one is added.
			SaveValues commonSceneSaveData = StateItemVariables.Instance.OnSave();
			if (!sceneToSave.Scenes.ContainsKey(CommonSceneKey)) {
				sceneToSave.Scenes.Add(CommonSceneKey, new List<SaveValues>(){commonSceneSaveData});
			}
			else {
				sceneToSave.Scenes[CommonSceneKey].RemoveAll(values => values.Name == "Variables");
				sceneToSave.Scenes[CommonSceneKey].Add(commonSceneSaveData);
			}

			// Items and inventory are cleared first so the slot holds only what InventoryData
			// reports now.
			sceneToSave.Items.Clear();
			InventoryData.Instance.SaveItems(sceneToSave.Items);
			sceneToSave.Inventory.Clear();
			foreach (InventoryCell cell in InventoryData.Instance.GetInventoryContents()) {
				// Stored cell numbers are one less than CellNumber, e.g. cell 1 is written as 0.
				sceneToSave.Inventory.Add(new InventoryCellData {
					Cell = cell.CellNumber - 1,
					Item = cell.ItemId,
					Count = cell.Count
				});
			}

			// Replaces this scene's whole list, so objects of the scene that are no longer
			// captured disappear from the slot.
			sceneToSave.Scenes[currentSaveName] = sceneSaveData;
			// Marks this slot as current, which raises the lower date bound used by LatestSave.
			_currentSave = sceneToSave;

			if (writeSaveFile) {
				// A newer save of the same slot cancels its write still in progress, so only the
				// latest state reaches PlayerPrefs; writes of other slots go on. The write works on
				// a copy, so later saves can change this one while it is paused.
				Coroutine write;
				if (_writes.TryGetValue(saveName, out write)) {
					StopCoroutine(write);
				}
				_writes[saveName] = StartCoroutine(SerializeAndWrite(saveName, new SaveFile(sceneToSave), callback));
			}
			else if (callback != null) {
				callback();
			}
		}

		/// <summary>
		/// Logs and returns on an unknown name; a slot without any scene data, such as a freshly
		/// emptied autosave, is silently not loaded.
		/// </summary>
		public void Load(string saveName) {
			if (string.IsNullOrEmpty(saveName) || !_saveList.ContainsKey(saveName)) {
				Debug.LogError("[SaveSystem] Invalid save name");
				return;
			}

			if (_saveList[saveName].Scenes.Count > 0) {
				Load(_saveList[saveName]);
			}
		}

		/// <summary>
		/// A forced scene is written into the passed save's LastScene, and the stored position and
		/// scale are then not applied because they belong to another scene.
		/// </summary>
		public void Load(SaveFile save, string forceScene = "") {
			bool isSceneForced = !string.IsNullOrEmpty(forceScene);
			if (isSceneForced) {
				save.LastScene = forceScene;
			}
			SceneSwitcher.Instance.SwitchLevel(save.LastScene, save.Name, true, () => {
				if (!isSceneForced) {
					PlayerController.Instance.transform.position = save.LastPosition;
					PlayerController.Instance.transform.localScale = save.LastScale;
				}

				PlayerController.Instance.ChangeOutfit(save.OutfitAnimator);

				int state;
				// A missing or unparsable hash leaves state at 0, which plays idle; Awake stores
				// an empty string for files without a state key.
				Int32.TryParse(save.PlayerAnimatorStateHash, out state);
				if (state != 0) {
					PlayerController.Instance.PlayState(state);
				}
				else {
					PlayerController.Instance.PlayIdle();
				}
			}, isSceneForced);
		}

		/// <summary>
		/// The slot must exist in _saveList, otherwise the indexer throws; the autosave always
		/// exists after Awake.
		/// </summary>
		public void LoadCurrentScene(string saveName = null) {
			string currentScene = SceneManager.GetActiveScene().name;

			saveName = saveName ?? AutosaveKey;
			SaveFile saveData = _saveList[saveName];
			List<SaveValues> commonSceneSaveValues;
			// Variables and inventory are restored before the scene check, so they apply even when
			// the slot has no data for the active scene.
			if (saveData.Scenes.TryGetValue(CommonSceneKey, out commonSceneSaveValues)) {
				StateItemVariables.Instance.OnLoad(commonSceneSaveValues.Find(values => values.Name == "Variables"));
			}

			InventoryData.Instance.LoadItems(saveData.Items);
			InventoryData.Instance.LoadInventory(saveData.Inventory);

			if (!saveData.Scenes.ContainsKey(currentScene)) {
				Debug.LogWarning("Savefile \"" + saveName + "\" doesnt contain data for scene " + currentScene);
				return;
			}

			// Same scene filter as Save; the list also tracks which scene objects are still
			// without a saved entry.
			List<Saveable> saveables = Resources.FindObjectsOfTypeAll<Saveable>().Where(saveable => !string.IsNullOrEmpty(saveable.gameObject.scene.name)).ToList();
			IEnumerable<SaveValues> sceneSaveValues = saveData.Scenes[currentScene];
			foreach (SaveValues savedValue in sceneSaveValues) {
				// Matching is by GameObject name, so one saved entry is applied to every Saveable
				// sharing that name.
				List<Saveable> objects = saveables.FindAll(saveable => (saveable != null && saveable.name == savedValue.Name));
				foreach (Saveable restorableObject in objects.Where(restorableObject => restorableObject != null)) {
					restorableObject.OnLoad(savedValue);
					restorableObject.gameObject.SetActive(savedValue.Enabled);
					// A default value is treated as unset and leaves the transform unchanged; for
					// rotation the default is the all-zero quaternion, not identity, so a saved
					// identity rotation is still applied.
					if (savedValue.Position != default(Vector3)) {
						restorableObject.gameObject.transform.localPosition = savedValue.Position;
					}
					if (savedValue.Rotation != default(Quaternion)) {
						restorableObject.gameObject.transform.localRotation = savedValue.Rotation;
					}
					if (savedValue.Scale != default(Vector3)) {
						restorableObject.gameObject.transform.localScale = savedValue.Scale;
					}
					// Removing each restored object leaves in the list only Saveables that had no
					// entry in the slot, which the warning below counts.
					saveables.Remove(restorableObject);
				}
			}
			// The warning only reports the count; the list is not used further.
			if (saveables.Any()) {
				Debug.LogWarning("[SaveSystem] Found unused values. Removing "+saveables.Count+" entries from save");
			}
		}

		/// <summary>
		/// Edits the autosave in memory only; the change reaches scene objects on the next
		/// LoadCurrentScene of that scene and reaches PlayerPrefs on the next Save that writes the
		/// file.
		/// </summary>
		public void ModifyAutoSave(string scene, string objName, bool enable) {
			SaveValues obj = GetObjectFromAutosave(scene, objName);
			obj.Enabled = enable;
		}

		/// <summary>
		/// Creates the string dictionary when absent, then inserts or overwrites the key.
		/// </summary>
		public void ModifyAutoSave(string scene, string objName, string key, string value) {
			SaveValues obj = GetObjectFromAutosave(scene, objName);
			if (obj.Strings == null) {
				obj.Strings = new Dictionary<string, string>();
			}
			if (!obj.Strings.ContainsKey(key)) {
				obj.Strings.Add(key, value);
			}
			else {
				obj.Strings[key] = value;
			}
		}

		/// <summary>
		/// Creates the scene list and the named entry on demand, so the result is never null and
		/// later saves keep the entry.
		/// </summary>
		public SaveValues GetObjectFromAutosave(string scene, string objName) {
			SaveFile autosave = _saveList[AutosaveKey];
			if (!autosave.Scenes.ContainsKey(scene)) {
				autosave.Scenes.Add(scene, new List<SaveValues>());
			}

			SaveValues obj = autosave.Scenes[scene].Find(save => save.Name == objName);
			if (obj == null) {
				obj = new SaveValues(objName);
				autosave.Scenes[scene].Add(obj);
			}
			return obj;
		}

		/// <summary>
		/// Spreads serialization over frames by yielding after each item, inventory cell and scene
		/// entry, with the save icon shown for the whole run. The finished JSON is stored under
		/// "savefile_" plus the slot name, and that key is added to the "saves" list.
		/// </summary>
		private IEnumerator SerializeAndWrite(string saveName, SaveFile saveData, Action callback) {
			JsonObject save = new JsonObject();
			save[SaveNameKey] = saveName;
			save[SaveDateKey] = saveData.Date.ToString(CultureInfo.InvariantCulture);
			// Stored as "Major|Minor|Build", e.g. 1|4|12; Awake splits it on the same separator.
			save[VersionKey] = string.Empty
			+ _versionInfo.Major.ToString(CultureInfo.InvariantCulture) + ListSplit
			+ _versionInfo.Minor.ToString(CultureInfo.InvariantCulture) + ListSplit
			+ _versionInfo.Build.ToString(CultureInfo.InvariantCulture);
			JsonArray data = new JsonArray();

			Debug.Log("[SaveSystem] Saving started");
			_saveIcon.SetBool(SaveIconAnimatorParameter, true);
			// The first yield lets the icon change become visible before the heavier work starts.
			yield return null;

			// Vectors are stored as JsonUtility strings nested in the JSON, e.g.
			// {"x":1.0,"y":2.0,"z":0.0}, and parsed back with JsonUtility.FromJson.
			save[LastPosKey] = JsonUtility.ToJson(saveData.LastPosition);
			save[LastScaleKey] = JsonUtility.ToJson(saveData.LastScale);
			save[LastSceneKey] = saveData.LastScene;
			save[LastOutfitKey] = saveData.OutfitAnimator;
			if (!string.IsNullOrEmpty(saveData.PlayerAnimatorStateHash)) {
				save[PlayerAnimatorStateKey] = saveData.PlayerAnimatorStateHash;
			}

			JsonObject items = new JsonObject();
			foreach (KeyValuePair<string, BaseSaveValues> item in saveData.Items) {
				JsonObject itemData = new JsonObject();
				SerializeBaseSaveValues(item.Value, itemData);
				items.Add(item.Key, itemData);
				yield return null;
			}
			save[ItemsDataKey] = items;

			JsonArray inventory = new JsonArray();
			foreach (InventoryCellData inventoryContent in saveData.Inventory) {
				JsonObject item = new JsonObject();
				// Inventory cells reuse the generic keys: name holds the item id, data the count
				// and meta the cell.
				item[NameKey] = inventoryContent.Item;
				item[DataKey] = inventoryContent.Count;
				item[MetaKey] = inventoryContent.Cell;
				inventory.Add(item);
				yield return null;
			}
			save[InventoryDataKey] = inventory;

			for (int i = 0; i < saveData.Scenes.Count; i++) {
				JsonObject sceneData = new JsonObject();
				JsonArray sceneItemsData = new JsonArray();
				// ElementAt walks the dictionary again on every pass; Save hands in a copy, so it
				// does not change while this coroutine is paused at a yield.
				KeyValuePair<string, List<SaveValues>> sceneDataRaw = saveData.Scenes.ElementAt(i);
				sceneData[SceneNameKey] = sceneDataRaw.Key;
				foreach (SaveValues sceneItem in sceneDataRaw.Value) {
					JsonObject sceneItemData = new JsonObject();
					sceneItemData[NameKey] = sceneItem.Name;
					sceneItemData[EnabledKey] = sceneItem.Enabled;
					sceneItemData[PosKey] = JsonUtility.ToJson(sceneItem.Position);
					sceneItemData[ScaleKey] = JsonUtility.ToJson(sceneItem.Scale);
					sceneItemData[RotKey] = JsonUtility.ToJson(sceneItem.Rotation);
					SerializeBaseSaveValues(sceneItem, sceneItemData);
					sceneItemsData.Add(sceneItemData);
					yield return null;
				}
				sceneData[SceneItemsDataKey] = sceneItemsData;
				data.Add(sceneData);
				yield return null;
			}

			save[DataKey] = data;

			saveName = SavePrefixKey + saveName;
			PlayerPrefs.SetString(saveName, save.ToJsonString());

			// The list is split without dropping empty entries, so a first write into an empty
			// preference keeps a leading empty element; Awake removes empty entries when reading.
			List<string> saves = PlayerPrefs.GetString(Saveslist, string.Empty).Split(ListSplit).ToList();
			if (!saves.Contains(saveName)) {
				saves.Add(saveName);
			}
			PlayerPrefs.SetString(Saveslist, string.Join(ListSplit.ToString(), saves.ToArray()));

			// Runs after the data is handed to PlayerPrefs and before the icon is turned off.
			if (callback != null) {
				callback.Invoke();
			}
			_saveIcon.SetBool(SaveIconAnimatorParameter, false);
			Debug.Log("[SaveSystem] Saving finished");
		}

		/// <summary>
		/// Writes each dictionary as an array of name/data objects. A null dictionary still
		/// produces an empty array, so the loader finds every key except floats in older files.
		/// </summary>
		private void SerializeBaseSaveValues(BaseSaveValues bsv, JsonObject saveTo) {
			JsonArray integers = new JsonArray();
			if (bsv.Integers != null) {
				for (int j = 0; j < bsv.Integers.Count; j++) {
					KeyValuePair<string, int> value = bsv.Integers.ElementAt(j);
					JsonObject valueNode = new JsonObject();
					valueNode[NameKey] = value.Key;
					valueNode[DataKey] = value.Value;
					integers.Add(valueNode);
				}
			}
			saveTo[IntsKey] = integers;

			JsonArray floats = new JsonArray();
			if (bsv.Floats != null) {
				for (int j = 0; j < bsv.Floats.Count; j++) {
					KeyValuePair<string, float> value = bsv.Floats.ElementAt(j);
					JsonObject valueNode = new JsonObject();
					valueNode[NameKey] = value.Key;
					valueNode[DataKey] = value.Value;
					floats.Add(valueNode);
				}
			}
			saveTo[FloatsKey] = floats;

			JsonArray arrays = new JsonArray();
			if (bsv.BoolArrays != null) {
				for (int j = 0; j < bsv.BoolArrays.Count; j++) {
					KeyValuePair<string, bool[]> value = bsv.BoolArrays.ElementAt(j);
					JsonObject valueNode = new JsonObject();
					valueNode[NameKey] = value.Key;
					// Bool arrays become one comma-joined string using bool.ToString, e.g.
					// [true,false] becomes "True,False".
					valueNode[DataKey] = string.Join(",", value.Value.Select(b => b.ToString()).ToArray());
					arrays.Add(valueNode);
				}
			}
			saveTo[BoolArraysKey] = arrays;

			JsonArray bools = new JsonArray();
			if (bsv.Bools != null) {
				for (int j = 0; j < bsv.Bools.Count; j++) {
					KeyValuePair<string, bool> value = bsv.Bools.ElementAt(j);
					JsonObject valueNode = new JsonObject();
					valueNode[NameKey] = value.Key;
					valueNode[DataKey] = value.Value;
					bools.Add(valueNode);
				}
			}
			saveTo[BoolsKey] = bools;

			JsonArray strings = new JsonArray();
			if (bsv.Strings != null) {
				for (int j = 0; j < bsv.Strings.Count; j++) {
					KeyValuePair<string, string> value = bsv.Strings.ElementAt(j);
					JsonObject valueNode = new JsonObject();
					valueNode[NameKey] = value.Key;
					valueNode[DataKey] = value.Value;
					strings.Add(valueNode);
				}
			}
			saveTo[StrsKey] = strings;
		}

		/// <summary>
		/// Every key but floats must be present, as the casts expect the arrays; floats fall back
		/// to an empty dictionary when absent.
		/// </summary>
		private BaseSaveValues DeserializeBaseSaveValues(BaseSaveValues bsv, JsonNode loadFrom) {
			bsv.Integers = ((JsonArray)loadFrom[IntsKey]).ToDictionary((node) => (string)node[NameKey], (node) => (int)node[DataKey]);
			bsv.Floats = loadFrom.ContainsKey(FloatsKey) ? ((JsonArray)loadFrom[FloatsKey]).ToDictionary((node) => (string)node[NameKey], (node) => (float)node[DataKey]) : new Dictionary<string, float>();
			bsv.Bools = ((JsonArray)loadFrom[BoolsKey]).ToDictionary((node) => (string)node[NameKey], (node) => (bool)node[DataKey]);
			bsv.Strings = ((JsonArray)loadFrom[StrsKey]).ToDictionary((node) => (string)node[NameKey], (node) => (string)node[DataKey]);
			// Compares each part case-insensitively with "true", so the "True"/"False" text
			// written above reads back correctly.
			bsv.BoolArrays = ((JsonArray)loadFrom[BoolArraysKey]).ToDictionary((node) => (string)node[NameKey], (node) => node[DataKey].ToString().Split(',').Select(s => string.Equals(s, "true", StringComparison.OrdinalIgnoreCase)).ToArray());

			return bsv;
		}

		/// <summary>
		/// Loads every stored slot listed under "saves"; each list entry is itself the PlayerPrefs
		/// key of one JSON file.
		/// </summary>
		private void Awake() {
			Instance = this;
			_saveIcon = GameObject.Find(SaveIconAnimatorParameter).GetComponent<Animator>();
			_versionInfo = Resources.Load("Version") as VersionInfo;

			List<string> savednamelist = PlayerPrefs.GetString(Saveslist, string.Empty).Split(new[] {ListSplit}, StringSplitOptions.RemoveEmptyEntries).ToList();
			foreach (string savedname in savednamelist) {
				string savestr = PlayerPrefs.GetString(savedname, string.Empty);
				// An empty file ends the loop, so slots listed after it are not read.
				if (string.IsNullOrEmpty(savestr)) {
					Debug.LogError("Save file is empty");
					break;
				}

				JsonNode saveData = JsonNode.ParseJsonString(savestr);
				// Files without a version keep this freshly created VersionInfo for the comparison
				// below.
				SaveFile save = new SaveFile{ Version = ScriptableObject.CreateInstance<VersionInfo>()};
				if (saveData.ContainsKey(VersionKey)) {
					string[] saveVersion = saveData[VersionKey].ToString().Split(ListSplit);
					save.Version.Major = Convert.ToInt32(saveVersion[0]);
					save.Version.Minor = Convert.ToInt32(saveVersion[1]);
					save.Version.Build = Convert.ToInt32(saveVersion[2]);
				}

				// Only major and minor must match the running version; a different build number
				// still loads.
				if (save.Version.Major != _versionInfo.Major || save.Version.Minor != _versionInfo.Minor) {
					continue;
				}

				JsonNode saveName = saveData[SaveNameKey];
				// The slot is keyed by the name stored inside the JSON, not by the prefixed
				// PlayerPrefs key.
				_saveList.Add((string)saveName, save);
				save.Name = (string)saveName;
				save.Date = Convert.ToDateTime(saveData[SaveDateKey].ToString(), CultureInfo.InvariantCulture);
				save.LastPosition = JsonUtility.FromJson<Vector3>((string)saveData[LastPosKey]);
				save.LastScale = JsonUtility.FromJson<Vector3>((string)saveData[LastScaleKey]);
				save.LastScene = (string)saveData[LastSceneKey];
				save.OutfitAnimator = (string)saveData[LastOutfitKey];
				if (saveData.ContainsKey(PlayerAnimatorStateKey)) {
					save.PlayerAnimatorStateHash = (string)saveData[PlayerAnimatorStateKey];
				}
				else {
					save.PlayerAnimatorStateHash = string.Empty;
				}
				// Each scene becomes a list of SaveValues whose keyed values are filled by
				// DeserializeBaseSaveValues after name, flag and transform are read.
				foreach (JsonNode sceneData in (JsonArray)saveData[DataKey]) {
					List<SaveValues> data = new List<SaveValues>();
					save.Scenes.Add((string)sceneData[SceneNameKey], data);
					data.AddRange(((JsonArray)sceneData[SceneItemsDataKey]).Select((itemData) => (SaveValues)DeserializeBaseSaveValues(new SaveValues((string)itemData[NameKey]) {
						Name = (string)itemData[NameKey],
						Enabled = (bool)itemData[EnabledKey],
						Position = (Vector3)JsonUtility.FromJson((string)itemData[PosKey], typeof(Vector3)),
						Scale = (Vector3)JsonUtility.FromJson((string)itemData[ScaleKey], typeof(Vector3)),
						Rotation = (Quaternion)JsonUtility.FromJson((string)itemData[RotKey], typeof(Quaternion))
					}, itemData)));
				}
				save.Items.Clear();
				// Items are optional, so files written without them load with an empty set.
				if (saveData.ContainsKey(ItemsDataKey)) {
					foreach (System.Collections.Generic.KeyValuePair<string, JsonNode> itemData in (JsonObject)saveData[ItemsDataKey]) {
						save.Items.Add(itemData.Key, DeserializeBaseSaveValues(new BaseSaveValues(), itemData.Value));
					}
				}
				save.Inventory.Clear();
				// Cells whose item name is empty are skipped.
				foreach (JsonNode inventoryContent in ((JsonArray)saveData[InventoryDataKey]).Where(item => !String.IsNullOrEmpty((String)item[NameKey]))) {
					save.Inventory.Add(new InventoryCellData() {
						Cell = (int)inventoryContent[MetaKey],
						Item = (string)inventoryContent[NameKey],
						Count = (int)inventoryContent[DataKey]
					});
				}
			}

			// Guarantees the autosave slot that Save, LoadCurrentScene and GetObjectFromAutosave
			// index directly.
			if (!_saveList.ContainsKey(AutosaveKey)) {
				_saveList.Add(AutosaveKey, new SaveFile());
			}

			// On first run the start date defaults to now and is written back, so later starts
			// read the same moment.
			string newGameStart = PlayerPrefs.GetString(NewGameStartKey, DateTime.Now.ToString(CultureInfo.InvariantCulture));
			_newGameDate = DateTime.Parse(newGameStart, CultureInfo.InvariantCulture);
			PlayerPrefs.SetString(NewGameStartKey, _newGameDate.ToString(CultureInfo.InvariantCulture));

			string currentSaveName = PlayerPrefs.GetString(CurrentSaveKey, string.Empty);
			// An unknown or empty name leaves _currentSave null, which removes that bound from
			// LatestSave.
			_currentSave = _saveList.FirstOrDefault(pair => pair.Key == currentSaveName).Value;
		}
	}
}
