/*
 * Interactive item driven by the scenario states in its StateItemData. Awake picks the starting
 * state; Interact resolves conditional states and runs a welcome scenario, and then
 * OnFinishInteract moves on to an item-specific state, a click state or the base interaction.
 * ExecuteState follows conditional states to the end, runs that state's scenario, and
 * OnFinishExecuteState then applies the variable assignments and the optional next-state
 * transition. Only the runtime next state's name is saved, and ModifyVariable edits comma-joined
 * variable lists inside a SaveValues.
 */
namespace LostInBardo
{
    using System.Linq;

    using UnityEngine;

    public class StateItem : ItemInteractive
    {
        private const string NextStateKey = "nextState";

        private const string VarNamesKey = "VarNames";

        private const string VarsKey = "Vars";

        public StateItemData Data;

        protected override void OnEnable()
        {
            if (Data == null)
            {
                Debug.LogError("[StateItem] Missing Data on " + gameObject.name);
            }

            base.OnEnable();
        }

        public void Copy(StateItem from)
        {
            Data = from.Data;

            Item_Interactive_Take = from.Item_Interactive_Take;
            Item_Interactive_Enter = from.Item_Interactive_Enter;

            Item_Id = from.Item_Id;
            ContourColor = from.ContourColor;
            ItemDescriptionOverrideTag = from.ItemDescriptionOverrideTag;

            base.Copy(from); 
        }

        public override SaveValues OnSave()
        {
            var vals = base.OnSave();
            // Nothing is saved when there is no runtime next state, and OnLoad then leaves the
            // state that Awake chose.
            if (Data.RuntimeNextState != null)
            {
                vals.AddString(NextStateKey, Data.RuntimeNextState.Name);
            }

            return vals;
        }

        public override void OnLoad(SaveValues values)
        {
            if (values.Strings == null || !values.Strings.Any())
            {
                return;
            }

            if (values.Strings.ContainsKey(NextStateKey))
            {
                Data.RuntimeNextState = Data.GetScenarioState(values.Strings[NextStateKey]);
            }
        }

        /// <summary>
        /// Example: VarNames "a,b" and Vars "1,2" with key "b" and val "5" give Vars "1,5"; key "c"
        /// instead appends, giving "a,b,c" and "1,2,5".
        /// </summary>
        public static void ModifyVariable(SaveValues values, string key, string val)
        {
            var replaced = false;
            if (values.Strings == null)
            {
                values.Strings = new System.Collections.Generic.Dictionary<string, string>();
            }

            if (!values.Strings.ContainsKey(VarNamesKey))
            {
                // Both keys are created together, so the later read of VarsKey finds an entry.
                values.Strings.Add(VarNamesKey, string.Empty);
                values.Strings.Add(VarsKey, string.Empty);
            }

            // Empty values are kept, so the values stay in step with the names; with no names
            // there are no values.
            var names = values.Strings[VarNamesKey].Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            var vars = names.Length == 0 ? new string[0] : values.Strings[VarsKey].Split(',');
            for (int i = 0; i < names.Length; i++)
            {
                // Every matching name is updated, not only the first one.
                if (names[i] == key)
                {
                    vars[i] = val;
                    replaced = true;
                }
            }

            if (!replaced)
            {
                var namesList = names.ToList();
                var varsList = vars.ToList();
                namesList.Add(key);
                varsList.Add(val);

                names = namesList.ToArray();
                vars = varsList.ToArray();
            }

            values.Strings[VarNamesKey] = string.Join(",", names);
            values.Strings[VarsKey] = string.Join(",", vars);
        }

        public void Awake()
        {
            if (Data == null)
            {
                Debug.LogError("[StateItem] Object " + name + " is missing StateItemData! Assign it manually");
                return;
            }

            // With no NextState configured, the first listed state is used; otherwise NextState is
            // used, unless SaveStateBetweenScenes is set and a runtime state carried over from
            // earlier already exists.
            if (Data.NextState == null && Data.ScenarioStates.Any())
            {
                Data.RuntimeNextState = Data.ScenarioStates.First();
            }
            else
            {
                if (!Data.SaveStateBetweenScenes || Data.RuntimeNextState == null)
                {
                    Data.RuntimeNextState = Data.NextState;
                }
            }
        }

        public override void Interact(ItemInteractive inHandItem)
        {
            var resolvedState = Data.ResolveConditionalState(Data.RuntimeNextState);
            // A conditional state that resolves elsewhere replaces the next state only for this
            // interaction; RuntimeNextState itself is unchanged.
            Data.CurrentState = resolvedState ?? Data.RuntimeNextState;

            // The welcome scenario runs for an empty hand or for an item this state reacts to; any
            // other item skips it and, with executeState false, also skips executing the current
            // state.
            if (inHandItem == null || Data.CurrentState.StatesOnItemsKeys.Contains(inHandItem))
            {
                Data.WelcomeScenario.ExecuteNullableScenario(() => OnFinishInteract(inHandItem));
            }
            else
            {
                OnFinishInteract(inHandItem, false);
            }
        }

        public void ExecuteState(string name)
        {
            ExecuteState(Data.GetScenarioState(name));
        }

        public virtual void ExecuteState(ScenarioState state)
        {
            Data.LastState = state;
            Debug.Log("[Scenario State] Execute " + state.Name);

            var resolvedState = Data.ResolveConditionalState(state);
            if (resolvedState != null)
            {
                // Conditional states are followed until one resolves to null, and only that final
                // state runs its scenario; LastState ends as the final state because each call
                // sets it.
                ExecuteState(resolvedState);
            }
            else
            {
                state.ScenarioData.ExecuteNullableScenario(() => OnFinishExecuteState(state));
            }
        }

        protected void OnFinishInteract(ItemInteractive inHandItem, bool executeState = true)
        {
            if (executeState)
            {
                ExecuteState(Data.CurrentState);
            }

            // When executeState is true, the current state is started above first, and the item or
            // click state is started right after it.
            if (Data.CurrentState.StatesOnItemsKeys.Contains(inHandItem))
            {
                var index = Data.CurrentState.StatesOnItemsKeys.IndexOf(inHandItem);
                // A marked item leaves the hand unless it is uncountable; a remove list shorter
                // than the key list means no removal.
                if (index >= 0 && Data.CurrentState.StatesOnItemsRemove.Count > index)
                {
                    if (Data.CurrentState.StatesOnItemsRemove[index] && !inHandItem.IsUncountable)
                    {
                        InterfaceManager.Instance.RemoveItemFromHand();
                    }
                }

                var state = Data.CurrentState.StatesOnItemsValues[Data.CurrentState.StatesOnItemsKeys.IndexOf(inHandItem)];
                ExecuteState(Data.GetScenarioState(state));
            }
            else if (Data.CurrentState.DoExecuteStateOnClick && inHandItem == null)
            {
                ExecuteState(Data.GetScenarioState(Data.CurrentState.ExecuteStateOnClick));
            }
            else
            {
                base.Interact(inHandItem);
            }
        }

        private void OnFinishExecuteState(ScenarioState state)
        {
            // Execute state variables
            for (int i = 0; i < state.VariablesNames.Length; i++)
            {
                // Each name is matched against the global variable list by position k, and every
                // matching slot is set.
                for (int k = 0; k < StateItemVariables.Instance.Variables.Length; k++)
                {
                    if (StateItemVariables.Instance.Variables[k] == state.VariablesNames[i])
                    {
                        StateItemVariables.Instance.SetValue(k, state.VariablesValues[i]);
                    }
                }
            }

            if (state.SetNextState)
            {
                var newState = Data.GetScenarioState(state.SetNextStateTo);
                if (newState != null)
                {
                    Data.RuntimeNextState = newState;
                    // Without ExecuteNextStateImmediately, the new state waits for the next
                    // interaction.
                    if (state.ExecuteNextStateImmediately)
                    {
                        ExecuteState(Data.RuntimeNextState);
                    }
                }
            }
        }
    }
}
