/*
 * Scenario step asset holding an optional ScenarioData to run, flags and names for moving to a
 * next state or a click state, per-item overrides in three index-aligned lists, and variable
 * assignments in two index-aligned arrays.
 */
namespace LostInBardo
{
    using System.Collections.Generic;

    using UnityEngine;

    using Object = UnityEngine.Object;

    public class ScenarioState : ScriptableObject
    {
        [SerializeField]
        private string _name = string.Empty;

        public string Description;

        public ScenarioData ScenarioData;
        public bool SetNextState;
        public bool ExecuteNextStateImmediately;
        public string SetNextStateTo;
        public bool DoExecuteStateOnClick;
        public string ExecuteStateOnClick;
        public bool CancelInteraction;

        /// <summary>
        /// Entries at the same index in these three lists belong together: an item, the state name
        /// it leads to, and whether that item leaves the hand.
        /// </summary>
        public List<BaseItem> StatesOnItemsKeys = new List<BaseItem>();
        public List<string> StatesOnItemsValues = new List<string>();
        public List<bool> StatesOnItemsRemove = new List<bool>();

        public Rect LastRect = new Rect(100, 100, 250, 100);

        // State variables
        public string[] VariablesNames = new string[0];
        public int[] VariablesValues = new int[0];

        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                // Setting Name also renames the Unity object itself, so _name and the asset name
                // stay equal.
                _name = value;
                name = value;
            }
        }
    }
}
