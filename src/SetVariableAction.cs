/*
 * Instant, skippable timeline action that writes each configured integer into the StateItem
 * variable of the same index when it starts.
 */
namespace LostInBardo
{
    using UnityEngine;

    public class SetVariableAction : EventAction
    {
        [SerializeField]
        private string[] _variables = new string[0];

        [SerializeField]
        private int[] _values = new int[0];

        public override float Duration
        {
            get
            {
                return 0f;
            }
        }

        public override bool Skipable
        {
            get
            {
                return true;
            }
        }

        protected override string TimelineDescription
        {
            get
            {
                return "Set StateItem variables";
            }
        }

        protected override void OnStart(float startTime)
        {
            // _values is read in step with _variables, so it needs at least as many entries; pair
            // i sets _variables[i] to _values[i].
            for (int i = 0; i < this._variables.Length; i++)
            {
                StateItemVariables.Instance.SetValue(this._variables[i], this._values[i]);
            }
        }
    }
}
