/*
 * Checks state items against the story variables held by StateItemVariables.Instance, inside the
 * first level started by TestGame.Start. Helpers build states and item data as ScriptableObjects
 * and place the item inactive at (3, -8), so its data and strings are set before it wakes. Clicks
 * at that point then drive the item. One test saves a variable list through
 * StateItem.ModifyVariable without any scene.
 */
using System.Collections.Generic;
using LostInBardo;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>
    /// State items (issue 7): conditional states resolved against the story variables, and the
    /// talking DialogItem.
    /// </summary>
    public class StateTests
    {
        private static ScenarioState State(string name, ScenarioData scenario = null)
        {
            var state = ScriptableObject.CreateInstance<ScenarioState>();
            state.Name = name;
            // A null scenario gives a state that plays nothing.
            state.ScenarioData = scenario;
            return state;
        }

        private static StateItemData Data(params ScenarioState[] states)
        {
            var data = ScriptableObject.CreateInstance<StateItemData>();
            data.ScenarioStates = new List<ScenarioState>(states);
            return data;
        }

        /// <summary>
        /// An item at (3, -8) in the first level, woken once its data is set, as from a scene file.
        /// </summary>
        private static T StateItem<T>(StateItemData data, params string[] boxesAndKeys) where T : StateItem
        {
            var go = ScenarioTests.Inactive("StateItem", 3f, -8f);
            go.AddComponent<BoxCollider2D>().size = new Vector2(1f, 1f);
            go.AddComponent<Animator>();
            var boxes = new List<string>();
            var keys = new List<string>();
            // The arguments come in pairs, box id then key, so an even count is expected.
            for (int i = 0; i < boxesAndKeys.Length; i += 2)
            {
                boxes.Add(boxesAndKeys[i]);
                keys.Add(boxesAndKeys[i + 1]);
            }
            var strings = go.AddComponent<BoxWithStrings>();
            UnityHost.Set(strings, "_boxIds", boxes);
            UnityHost.Set(strings, "_keys", keys);
            var item = go.AddComponent<T>();
            // The data is assigned while the object is inactive, so the item has it when it wakes.
            item.Data = data;
            go.SetActive(true);
            return item;
        }

        private static void SetVariables(params string[] names)
        {
            UnityHost.Set(StateItemVariables.Instance, "_variables", names);
            // Reset after setting the names, so every listed variable starts at 0, as the tests
            // assume.
            StateItemVariables.Instance.Reset();
        }

        [Fact]
        public void ConditionalStateGoesToTheFirstStateWhoseConditionHoldsElseToTheDefault()
        {
            TestGame.Start();
            SetVariables("Door");
            var check = ScriptableObject.CreateInstance<ConditionalState>();
            check.Name = "Check";
            // The checks run in array order: Door >= 2 leads to Wide, otherwise Door >= 1 leads to
            // Open, otherwise the state is Closed.
            check.VarNames = new[] { "Door", "Door" };
            check.VarValues = new[] { 2, 1 };
            check.ConditionTypes = new[] { ConditionType.GreaterOrEqual, ConditionType.GreaterOrEqual };
            check.ConditionStates = new[] { "Wide", "Open" };
            check.ConditionDefaultState = "Closed";
            var item = StateItem<StateItem>(Data(check, State("Wide"), State("Open"), State("Closed")));

            // Door is 0 after the reset, so neither condition holds and the default is used.
            UnityHost.Click(new Vector2(3f, -8f));
            Assert.Equal("Closed", item.Data.LastState.Name);

            StateItemVariables.Instance.SetValue("Door", 1);
            UnityHost.Click(new Vector2(3f, -8f));
            Assert.Equal("Open", item.Data.LastState.Name);

            // Both conditions hold; the first one wins.
            StateItemVariables.Instance.SetValue("Door", 2);
            UnityHost.Click(new Vector2(3f, -8f));
            Assert.Equal("Wide", item.Data.LastState.Name);
            // After resolving, the next state is still the conditional one, so each click resolves
            // it again.
            Assert.Equal("Check", item.Data.RuntimeNextState.Name);
        }

        [Fact]
        public void HiddenDialogItemClickedShowsItselfRunsTheWelcomeAndThenTheStateInDialog()
        {
            TestGame.Start();
            SetVariables("Talked");
            new GameObject("Greeter");
            var welcome = ScenarioTests.Scenario(ScenarioTests.Step<ShiftEvent>("Greeter", 0f, 0.5f));
            var talk = ScenarioTests.Step<SetVariableAction>(null, 0f);
            UnityHost.Set(talk, "_variables", new[] { "Talked" });
            UnityHost.Set(talk, "_values", new[] { 1 });
            var talkScenario = ScenarioTests.Scenario(talk);
            var data = Data(State("Talk", talkScenario));
            data.WelcomeScenario = welcome;
            // Two box id and key pairs: the description box and the name box.
            var dialog = StateItem<DialogItem>(data, "Duckworth_Discription", "Duck_Description", "Duckworth_Name", "Duck_Name");
            var animator = dialog.GetComponent<Animator>();
            Assert.True(dialog.IsHidden);

            UnityHost.Click(new Vector2(3f, -8f));
            Assert.False(dialog.IsHidden);
            Assert.Equal("Duck_Description", dialog.ItemDescriptionOverrideTag);
            Assert.True(welcome.InProgress);

            // 1 s covers the 0.5 s welcome, after which the item is in its state and has set the
            // Start and DialogStart animator flags.
            UnityHost.Seconds(1f);
            Assert.False(welcome.InProgress);
            Assert.Equal("Talk", data.CurrentState.Name);
            Assert.True(animator.GetBool("Start"));
            Assert.True(animator.GetBool("DialogStart"));
            // The state's scenario waits for the animator to reach "Dialog".
            Assert.Equal(0, StateItemVariables.Instance.GetValue("Talked"));

            // Puts the animator in "Dialog" at once; one frame lets the item see it and run the
            // state's scenario.
            animator.Play("Dialog");
            UnityHost.Frame();
            Assert.Equal(1, StateItemVariables.Instance.GetValue("Talked"));
            Assert.True(animator.GetBool("Exit"));

            // It runs once per state, not again on every frame in "Dialog".
            StateItemVariables.Instance.SetValue("Talked", 0);
            // Ten frames still in "Dialog" leave the variable at 0.
            UnityHost.Frames(10);
            Assert.Equal(0, StateItemVariables.Instance.GetValue("Talked"));
        }

        [Fact]
        public void AVariableKeptWithAnEmptyValueCanBeChangedAgain()
        {
            var values = new SaveValues("Door");
            LostInBardo.StateItem.ModifyVariable(values, "Key", "");
            LostInBardo.StateItem.ModifyVariable(values, "Lock", "shut");
            // Key first holds an empty value; setting it again replaces that value in place, so
            // the names stay Key,Lock and the values line up as brass,shut.
            LostInBardo.StateItem.ModifyVariable(values, "Key", "brass");

            Assert.Equal("Key,Lock", values.Strings["VarNames"]);
            Assert.Equal("brass,shut", values.Strings["Vars"]);
        }
    }
}
