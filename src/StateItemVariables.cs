using System;
using UnityEngine;

namespace LostInBardo
{
    /// <summary>
    /// The story variables: named ints that states set and conditional states test. All start at
    /// 0. They are saved as one entry named "Variables" that SaveSystem keeps in the "Common"
    /// scene.
    /// </summary>
    public class StateItemVariables : MonoBehaviour
    {
        private const string SaveName = "Variables";

        public static StateItemVariables Instance;

        [SerializeField]
        private string[] _variables = new string[0];

        private int[] _values = new int[0];

        public string[] Variables
        {
            get { return _variables; }
        }

        private void Awake()
        {
            Instance = this;
            Reset();
        }

        /// <summary>
        /// A name that is not among Variables reads as 0.
        /// </summary>
        public int GetValue(string name)
        {
            var index = Array.IndexOf(_variables, name);
            return index < 0 ? 0 : _values[index];
        }

        public void SetValue(int index, int value)
        {
            _values[index] = value;
        }

        public void SetValue(string name, int value)
        {
            SetValue(Array.IndexOf(_variables, name), value);
        }

        public void Reset()
        {
            _values = new int[_variables.Length];
        }

        public SaveValues OnSave()
        {
            var values = new SaveValues(SaveName);
            for (int i = 0; i < _variables.Length; i++)
            {
                values.AddInt(_variables[i], _values[i]);
            }

            return values;
        }

        /// <summary>
        /// Null (no "Variables" entry saved yet) leaves the values as they are. A variable missing
        /// from the saved values is set to 0.
        /// </summary>
        public void OnLoad(SaveValues values)
        {
            if (values == null)
            {
                return;
            }

            for (int i = 0; i < _variables.Length; i++)
            {
                values.Integers.TryGetValue(_variables[i], out _values[i]);
            }
        }
    }
}
