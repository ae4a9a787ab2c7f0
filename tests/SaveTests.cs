/*
 * Checks that SaveSystem writes saves to PlayerPrefs as JSON and that a fresh SaveSystem, reading
 * them in its Awake, gets back the same scenes, items, inventory, player state and story
 * variables. Holder builds a Saveable, ValuesHolder, with a non-default transform and values of
 * every kind, including awkward strings, so that serialising and parsing are both exercised.
 * SaveAndWait runs frames until the write callback fires, and NewSaveSystem makes the second
 * instance whose saves list is compared. Further tests cover writes that overlap, saves dropped on
 * a major or minor version change, and variables kept across a restart or a load of the common
 * scene.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LostInBardo;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace GameTests
{
    /// <summary>
    /// Saves (issues 6 and 7): written to PlayerPrefs as JSON and read back by a SaveSystem's
    /// Awake, and the story variables kept in the common scene.
    /// </summary>
    public class SaveTests
    {
        /// <summary>
        /// A scene object that saves the values it is given and keeps the values it is loaded with.
        /// </summary>
        public class ValuesHolder : Saveable
        {
            /// <summary>
            /// Values is what OnSave hands to the save; Loaded receives whatever OnLoad is given.
            /// </summary>
            public SaveValues Values;
            public SaveValues Loaded;

            public override SaveValues OnSave()
            {
                return Values;
            }

            public override void OnLoad(SaveValues values)
            {
                Loaded = values;
            }
        }

        private static ValuesHolder Holder()
        {
            var go = new GameObject("Holder");
            // A non-default position, rotation and scale, so the transform round trip is visible.
            go.transform.localPosition = new Vector3(1.5f, -2f, 0f);
            go.transform.localRotation = Quaternion.Euler(0f, 0f, 30f);
            go.transform.localScale = new Vector3(2f, 0.5f, 1f);
            var holder = go.AddComponent<ValuesHolder>();
            holder.Values = new SaveValues("Holder");
            holder.Values.AddInt("count", 3);
            holder.Values.AddInt("debt", -7);
            holder.Values.AddFloat("volume", 0.1f);
            // A small negative float, so both sign and precision are tested.
            holder.Values.AddFloat("tiny", -2.5e-3f);
            holder.Values.AddBool("open", true);
            holder.Values.AddBool("locked", false);
            // Quotes, a backslash, a semicolon, a newline and a non-ASCII letter, to exercise
            // escaping in the JSON.
            holder.Values.AddString("text", "a \"quote\", a back\\slash;\nand a new line é");
            holder.Values.AddString("empty", "");
            holder.Values.AddBoolArray("played", new[] { true, false, true });
            return holder;
        }

        /// <summary>
        /// Saves to the named slot and runs frames until it is written to PlayerPrefs.
        /// </summary>
        private static void SaveAndWait(string saveName)
        {
            var written = false;
            SaveSystem.Instance.Save(true, saveName, () => written = true);
            // Capped at 1000 frames, so a write that never completes fails the assertion instead
            // of hanging.
            for (int i = 0; i < 1000 && !written; i++)
            {
                UnityHost.Frame();
            }
            Assert.True(written);
        }

        /// <summary>
        /// A new SaveSystem, whose Awake reads the saves from PlayerPrefs.
        /// </summary>
        private static SaveSystem NewSaveSystem()
        {
            return new GameObject("NewSaveSystem").AddComponent<SaveSystem>();
        }

        private static void AssertSameValues(BaseSaveValues expected, BaseSaveValues actual)
        {
            // An expected null dictionary counts as empty, while the read side must have the
            // dictionary.
            Assert.Equal(expected.Integers ?? new Dictionary<string, int>(), actual.Integers);
            Assert.Equal(expected.Floats ?? new Dictionary<string, float>(), actual.Floats);
            Assert.Equal(expected.Bools ?? new Dictionary<string, bool>(), actual.Bools);
            Assert.Equal(expected.Strings ?? new Dictionary<string, string>(), actual.Strings);
            Assert.Equal((expected.BoolArrays ?? new Dictionary<string, bool[]>()).Keys, actual.BoolArrays.Keys);
            foreach (var pair in actual.BoolArrays)
            {
                // Arrays are compared element by element per key, since the dictionary comparison
                // above only covers keys.
                Assert.Equal(expected.BoolArrays[pair.Key], pair.Value);
            }
        }

        [Fact]
        public void ASaveIsReadBackByANewSaveSystemWithEverythingItHolds()
        {
            TestGame.Start();
            // Written and read where numbers are written with a comma.
            var culture = CultureInfo.CurrentCulture;
            // ru-RU writes decimals with a comma, so a float written or parsed with the current
            // culture would break the round trip. The finally restores the culture.
            CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
            try
            {
                SaveAndReadBack();
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        private static void SaveAndReadBack()
        {
            // The autosave holds the main scene, which the slot's copy of it keeps.
            Holder();
            SaveSystem.Instance.Save();
            SceneManager.LoadScene(Scenes.Kitchen);
            UnityHost.Frame();
            Holder();
            InventoryData.Instance.PutItemToInventory("Bread");
            InventoryData.Instance.PutItemToInventory("Knife");
            InventoryData.Instance.PutItemToInventory("Knife");
            StateItemVariables.Instance.SetValue("BreadCut", 4);
            PlayerController.Instance.transform.position = new Vector3(-6.5f, -7.25f, 0f);
            PlayerController.Instance.transform.localScale = new Vector3(-1f, 1f, 1f);
            // Slot 1 holds the kitchen scene, the inventory, the variable and the player's
            // transform.
            SaveAndWait("1");
            var saved = SaveSystem.Instance.GetSavesList().Single(save => save.Name == "1");
            // The list of saves kept in PlayerPrefs names the slot's key.
            Assert.Contains("savefile_1", PlayerPrefs.GetString("saves"));

            var read = NewSaveSystem().GetSavesList().Single(save => save.Name == "1");

            // Scene keys are ordered before comparing, since dictionary order is not compared.
            Assert.Equal(saved.Scenes.Keys.OrderBy(key => key), read.Scenes.Keys.OrderBy(key => key));
            Assert.Contains(Scenes.Kitchen, read.Scenes.Keys);
            foreach (var scene in saved.Scenes)
            {
                Assert.Equal(scene.Value.Count, read.Scenes[scene.Key].Count);
                foreach (var values in scene.Value)
                {
                    var readValues = read.Scenes[scene.Key].Single(v => v.Name == values.Name);
                    Assert.Equal(values.Enabled, readValues.Enabled);
                    Assert.Equal(values.Position, readValues.Position);
                    Assert.Equal(values.Rotation, readValues.Rotation);
                    Assert.Equal(values.Scale, readValues.Scale);
                    AssertSameValues(values, readValues);
                }
            }
            var holder = read.Scenes[Scenes.Kitchen].Single(v => v.Name == "Holder");
            Assert.Equal(new Vector3(1.5f, -2f, 0f), holder.Position);
            Assert.Equal(new Vector3(2f, 0.5f, 1f), holder.Scale);
            // The main scene's holder from the earlier Save() is present in slot 1.
            Assert.Equal(new Vector3(2f, 0.5f, 1f), read.Scenes[Scenes.MainScene].Single(v => v.Name == "Holder").Scale);
            Assert.Equal("a \"quote\", a back\\slash;\nand a new line é", holder.Strings["text"]);
            Assert.Equal(0.1f, holder.Floats["volume"]);
            Assert.Equal(new[] { true, false, true }, holder.BoolArrays["played"]);
            Assert.Equal(4, read.Scenes[SaveSystem.CommonSceneKey].Single(v => v.Name == "Variables").Integers["BreadCut"]);

            Assert.Equal(saved.Items.Keys.OrderBy(key => key), read.Items.Keys.OrderBy(key => key));
            foreach (var item in saved.Items)
            {
                AssertSameValues(item.Value, read.Items[item.Key]);
            }

            // Empty cells in the saved inventory are dropped before comparing; the read inventory
            // holds only filled cells, in the same order.
            Assert.Equal(saved.Inventory.Where(cell => !string.IsNullOrEmpty(cell.Item)).Select(cell => cell.Cell + " " + cell.Item + " " + cell.Count),
                read.Inventory.Select(cell => cell.Cell + " " + cell.Item + " " + cell.Count));
            // The two knives are read back as one stack of 2.
            Assert.Contains(read.Inventory, cell => cell.Item == "Knife" && cell.Count == 2);
            Assert.Contains(read.Inventory, cell => cell.Item == "Bread" && cell.Count == 1);

            Assert.Equal(Scenes.Kitchen, read.LastScene);
            Assert.Equal(new Vector3(-6.5f, -7.25f, 0f), read.LastPosition);
            Assert.Equal(new Vector3(-1f, 1f, 1f), read.LastScale);
            Assert.Equal(saved.OutfitAnimator, read.OutfitAnimator);
            Assert.Equal(saved.PlayerAnimatorStateHash, read.PlayerAnimatorStateHash);
            // Dates are compared to the second through the sortable "s" format.
            Assert.Equal(saved.Date.ToString("s"), read.Date.ToString("s"));
        }

        [Fact]
        public void AWriteGoesOnWhileAnotherSlotIsWrittenAndTheGameSavesAgain()
        {
            TestGame.Start();
            var written = new List<string>();
            SaveSystem.Instance.Save(true, "1", () => written.Add("1"));
            // A null save name writes the autosave.
            SaveSystem.Instance.Save(true, null, () => written.Add(SaveSystem.AutosaveKey));
            UnityHost.Frame();
            // A save that is not written, while both writes wait half-way.
            SaveSystem.Instance.Save();
            for (int i = 0; i < 1000 && written.Count < 2; i++)
            {
                UnityHost.Frame();
            }

            // Both callbacks fire, slot 1 first.
            Assert.Equal(new[] { "1", SaveSystem.AutosaveKey }, written);
            Assert.Equal(new[] { "1", SaveSystem.AutosaveKey }, NewSaveSystem().GetSavesList().Select(save => save.Name).OrderBy(name => name));
        }

        [Theory]
        [InlineData(1, 0, 0)]
        [InlineData(0, 1, 0)]
        [InlineData(0, 0, 5)]
        public void ASaveFromAnotherMajorOrMinorVersionIsSkipped(int majorShift, int minorShift, int buildShift)
        {
            TestGame.Start();
            SaveAndWait("1");
            var version = VersionInfo.Load();
            // The version is written as Major|Minor|Build inside the JSON.
            var written = "\"version\":\"" + version.Major + "|" + version.Minor + "|" + version.Build + "\"";
            var json = PlayerPrefs.GetString("savefile_1");
            Assert.Contains(written, json);

            var shifted = "\"version\":\"" + (version.Major + majorShift) + "|" + (version.Minor + minorShift) + "|" + (version.Build + buildShift) + "\"";
            // The stored JSON is rewritten in PlayerPrefs with the shifted version before a new
            // SaveSystem reads it.
            PlayerPrefs.SetString("savefile_1", json.Replace(written, shifted));

            // A change in build only keeps the save; a change in major or minor drops it from the
            // list.
            var kept = majorShift == 0 && minorShift == 0;
            Assert.Equal(kept, NewSaveSystem().GetSavesList().Any(save => save.Name == "1"));
        }

        [Fact]
        public void VariablesSetByASetVariableActionSurviveASaveAndARestart()
        {
            TestGame.Start();
            var step = ScenarioTests.Step<SetVariableAction>(null, 0f);
            // The step's private lists pair variable names with values, so BreadCut is set to 3.
            UnityHost.Set(step, "_variables", new[] { "BreadCut" });
            UnityHost.Set(step, "_values", new[] { 3 });
            ScenarioTests.Scenario(step).Execute();
            UnityHost.Frame();
            Assert.Equal(3, StateItemVariables.Instance.GetValue("BreadCut"));
            UnityHost.Seconds(5);
            // A null name writes the autosave, which the restart loads.
            SaveAndWait(null);

            // A restart: the same PlayerPrefs, a fresh engine; the entry point loads the autosave.
            TestGame.Restart();

            Assert.Equal(3, StateItemVariables.Instance.GetValue("BreadCut"));
            // The analytics timers load back too, on the object named as their save entry.
            Assert.True(AnalyticsTests.Timer("GetTimerValue", AnalyticsSettings.TotalTimerName) > 6f);
        }

        [Fact]
        public void LoadingACommonSceneWithoutVariablesKeepsTheVariables()
        {
            TestGame.Start();
            StateItemVariables.Instance.SetValue("BreadCut", 2);
            // What BookPepper does on waking: an entry of its own in the autosave's common scene.
            SaveSystem.Instance.ModifyAutoSave(SaveSystem.CommonSceneKey, "BookPepper", false);

            // Loading the current scene with a common scene entry that has no Variables must not
            // reset BreadCut.
            SaveSystem.Instance.LoadCurrentScene();

            Assert.Equal(2, StateItemVariables.Instance.GetValue("BreadCut"));
        }
    }
}
