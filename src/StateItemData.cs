using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LostInBardo
{
    /// <summary>
    /// The states of a StateItem, kept in an asset so other objects can read them. The runtime
    /// fields live as long as the asset is loaded, which is how SaveStateBetweenScenes keeps the
    /// next state across scene loads.
    /// </summary>
    public class StateItemData : ScriptableObject
    {
        public List<ScenarioState> ScenarioStates = new List<ScenarioState>();

        /// <summary>
        /// The configured starting state; with none, the item starts at the first state.
        /// </summary>
        public ScenarioState NextState;

        public ScenarioData WelcomeScenario;
        public bool SaveStateBetweenScenes;

        [NonSerialized]
        public ScenarioState RuntimeNextState;
        [NonSerialized]
        public ScenarioState CurrentState;
        [NonSerialized]
        public ScenarioState LastState;

        /// <summary>
        /// Null when no state has that name.
        /// </summary>
        public ScenarioState GetScenarioState(string name)
        {
            return ScenarioStates.FirstOrDefault(state => state.Name == name);
        }

        public void SetNextState(string name)
        {
            RuntimeNextState = GetScenarioState(name);
        }

        /// <summary>
        /// Null for a plain state. For a ConditionalState, the state named by the first condition
        /// that holds, else the state named by ConditionDefaultState.
        /// </summary>
        public ScenarioState ResolveConditionalState(ScenarioState state)
        {
            var conditionalState = state as ConditionalState;
            if (conditionalState == null)
            {
                return null;
            }

            for (int i = 0; i < conditionalState.VarNames.Length; i++)
            {
                var value = StateItemVariables.Instance.GetValue(conditionalState.VarNames[i]);
                if (IsConditionMet(value, conditionalState.ConditionTypes[i], conditionalState.VarValues[i]))
                {
                    return GetScenarioState(conditionalState.ConditionStates[i]);
                }
            }

            return GetScenarioState(conditionalState.ConditionDefaultState);
        }

        private static bool IsConditionMet(int value, ConditionType conditionType, int conditionValue)
        {
            switch (conditionType)
            {
                case ConditionType.Equal:
                    return value == conditionValue;
                case ConditionType.NotEqual:
                    return value != conditionValue;
                case ConditionType.Less:
                    return value < conditionValue;
                case ConditionType.LessOrEqual:
                    return value <= conditionValue;
                case ConditionType.Greater:
                    return value > conditionValue;
                default:
                    return value >= conditionValue;
            }
        }
    }
}
