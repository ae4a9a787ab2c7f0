/*
 * Scenario state that adds parallel arrays of variable names, values, condition types and state
 * strings, plus a default state string.
 */
namespace LostInBardo
{
    using UnityEngine;

    public class ConditionalState : ScenarioState
    {
        public string ConditionDefaultState;

        public string[] VarNames = new string[0];
        public int[] VarValues = new int[0];
        public ConditionType[] ConditionTypes = new ConditionType[0];
        public string[] ConditionStates = new string[0];
    }
}
