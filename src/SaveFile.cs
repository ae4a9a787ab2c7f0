/*
 * Holds the in-memory form of a game save: per-scene lists of object states, global item states,
 * the inventory, the last scene and player transform, and player animator and outfit strings. The
 * copy constructor duplicates the per-scene lists entry by entry through SaveValues, but shares
 * the item value objects with the source. BaseSaveValues keeps typed name/value dictionaries that
 * stay null until the first value of that type is written or copied. SaveValues adds an object's
 * name, enabled flag and transform.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LostInBardo {
    public class SaveFile {
        public VersionInfo Version;
        public string Name;
        public DateTime Date;
        /// <summary>
        /// Scene name mapped to the saved states of objects in that scene. The key "Common" is read
        /// by GetCommonString.
        /// </summary>
        public Dictionary<string, List<SaveValues>> Scenes;
        public Dictionary<string, BaseSaveValues> Items;
        public List<InventoryCellData> Inventory;
        public string LastScene;
        public Vector3 LastPosition;
        public Vector3 LastScale;
        public string PlayerAnimatorStateHash;
        public string OutfitAnimator;

        #region Constructors
        public SaveFile() {
            // A new save starts with empty scene and item maps and one inventory cell holding a
            // single item.
            Scenes = new Dictionary<string, List<SaveValues>>();
            Items = new Dictionary<string, BaseSaveValues>();

            var data = new List<InventoryCellData>();
            data.Add(new InventoryCellData() {
                Item = "01_Kit_DemoNote",
                Count = 1
            });
            Inventory = data;
            PlayerAnimatorStateHash = String.Empty;
            OutfitAnimator = String.Empty;
        }

        /// <summary>
        /// Copy constructor. The defaults set first are overwritten below, so the result depends
        /// only on the source.
        /// </summary>
        public SaveFile(SaveFile saveFile) {
            Scenes = new Dictionary<string, List<SaveValues>>();
            Items = new Dictionary<string, BaseSaveValues>();

            var data = new List<InventoryCellData>();
            data.Add(new InventoryCellData() {
                Item = "01_Kit_DemoNote",
                Count = 1
            });
            Inventory = data;
            PlayerAnimatorStateHash = String.Empty;
            OutfitAnimator = String.Empty;

            Version = saveFile.Version;
            Name = saveFile.Name;
            Date = saveFile.Date;
            LastScene = saveFile.LastScene;
            LastPosition = saveFile.LastPosition;
            LastScale = saveFile.LastScale;
            PlayerAnimatorStateHash = saveFile.PlayerAnimatorStateHash;
            OutfitAnimator = saveFile.OutfitAnimator;

            // Each SaveValues is rebuilt through its copy constructor, so changing a copied scene
            // entry does not touch the source.
            Scenes = new Dictionary<string, List<SaveValues>>();
            foreach(var scene in saveFile.Scenes) {
                var key = scene.Key;
                var value = scene.Value;

                var values = new List<SaveValues>();
                foreach(var saveValues in value) {
                    values.Add(new SaveValues(saveValues));
                }

                Scenes[key] = values;
            }

            // A new dictionary, but the BaseSaveValues instances are the same objects as in the
            // source, so editing an item's values affects both saves.
            Items = saveFile.Items.ToDictionary(x => x.Key, y => y.Value);

            // The list itself is new, so adding or removing cells does not change the source
            // inventory.
            Inventory = new List<InventoryCellData>(saveFile.Inventory);
        }
        #endregion

        /// <summary>
        /// Reads a string from the first object with the given name in the "Common" scene. Returns
        /// an empty string when that scene or object is absent.
        /// </summary>
        public string GetCommonString(string objectName, string key) {
            if(Scenes.ContainsKey("Common")) {
                var common = Scenes["Common"];

                var values = common.Find((SaveValues values2) => { return values2.Name == objectName; });
                if(values != null) {
                    // An absent key throws KeyNotFoundException, and an object with no strings
                    // stored throws because Strings is null.
                    return values.Strings[key];
                }
            }

            return String.Empty;
        }
    }

    /// <summary>
    /// Typed name/value storage for one saved object or item. Each dictionary is null until
    /// something of that type is added, so readers must check for null first.
    /// </summary>
    public class BaseSaveValues {
        public Dictionary<string, int> Integers;
        public Dictionary<string, float> Floats;
        public Dictionary<string, bool> Bools;
        public Dictionary<string, string> Strings;
        public Dictionary<string, bool[]> BoolArrays;

        public BaseSaveValues() { }

        /// <summary>
        /// Each non-null dictionary is copied into a new one. Null ones stay null. The bool arrays
        /// are not duplicated: the copy refers to the same array instances.
        /// </summary>
        public BaseSaveValues(BaseSaveValues saveValues) {
            if(saveValues.Integers != null) {
                Integers = new Dictionary<string, int>(saveValues.Integers);
            }

            if(saveValues.Floats != null) {
                Floats = new Dictionary<string, float>(saveValues.Floats);
            }

            if(saveValues.Bools != null) {
                Bools = new Dictionary<string, bool>(saveValues.Bools);
            }

            if(saveValues.Strings != null) {
                Strings = new Dictionary<string, string>(saveValues.Strings);
            }

            if(saveValues.BoolArrays != null) {
                BoolArrays = new Dictionary<string, bool[]>(saveValues.BoolArrays);
            }
        }

        public void AddBoolArray(string name, bool[] value) {
            if(BoolArrays == null) {
                BoolArrays = new Dictionary<string, bool[]>();
            }

            // Insert-or-overwrite: writing a name twice keeps the last value and never throws on
            // duplicates. The other Add methods follow the same pattern.
            if(!BoolArrays.ContainsKey(name)) {
                BoolArrays.Add(name, value);
            } else {
                BoolArrays[name] = value;
            }
        }

        public void AddBool(string name, bool value) {
            if(Bools == null) {
                Bools = new Dictionary<string, bool>();
            }

            if(!Bools.ContainsKey(name)) {
                Bools.Add(name, value);
            } else {
                Bools[name] = value;
            }
        }

        public void AddInt(string name, int value) {
            if(Integers == null) {
                Integers = new Dictionary<string, int>();
            }

            if(!Integers.ContainsKey(name)) {
                Integers.Add(name, value);
            } else {
                Integers[name] = value;
            }
        }

        public void AddFloat(string name, float value) {
            if(Floats == null) {
                Floats = new Dictionary<string, float>();
            }

            if(!Floats.ContainsKey(name)) {
                Floats.Add(name, value);
            } else {
                Floats[name] = value;
            }
        }

        public void AddString(string name, string value) {
            if(Strings == null) {
                Strings = new Dictionary<string, string>();
            }

            if(!Strings.ContainsKey(name)) {
                Strings.Add(name, value);
            } else {
                Strings[name] = value;
            }
        }
    }

    public class SaveValues : BaseSaveValues {
        public string Name;
        /// <summary>
        /// True by default, so values built from just a name count as enabled.
        /// </summary>
        public bool Enabled = true;
        public Vector3 Position;
        public Quaternion Rotation;
        public Vector3 Scale;

        /// <summary>
        /// Copies the dictionaries through the base constructor, then the name, flag and transform
        /// fields.
        /// </summary>
        public SaveValues(SaveValues saveValues) : base(saveValues) {
            Name = saveValues.Name;
            Enabled = saveValues.Enabled;
            Position = saveValues.Position;
            Rotation = saveValues.Rotation;
            Scale = saveValues.Scale;
        }

        public SaveValues(string name) {
            Name = name;
        }
    }
}
