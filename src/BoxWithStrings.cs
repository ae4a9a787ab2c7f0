/*
 * Serves localisation keys grouped into named boxes, either in rotation or at random. _boxIds and
 * _keys are parallel lists: the entry in _keys at the same index as a box id holds that box's
 * keys, separated by semicolons. Each box keeps its own rotation position in _enumerators for as
 * long as the component exists, so repeated GetNextString calls walk through the box's keys in
 * order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LostInBardo
{
    public class BoxWithStrings : MonoBehaviour
    {
        [SerializeField] private List<string> _boxIds = new List<string> { "SaySomethingAboutItem" };
        [SerializeField] private List<string> _keys = new List<string>();
        /// <summary>
        /// Maps a box id to the index of the next key that GetNextStringId will return. An entry is
        /// created at 0 the first time a box is asked for.
        /// </summary>
        private readonly Dictionary<string, int> _enumerators;

        public BoxWithStrings()
        {
            _enumerators = new Dictionary<string, int>();
        }

        public IEnumerable<string> GetAllKeys(string boxId)
        {
            if (_boxIds.Contains(boxId))
            {
                var enumerable = new List<string>();
                var strings = _keys[_boxIds.IndexOf(boxId)].Split(';');
                foreach (var s in strings)
                {
                    enumerable.Add(s);
                }
                return enumerable;
            }

            return new string[0];
        }

        public string GetNextString(string boxId)
        {
            var key = GetNextStringId(boxId);
            // An unknown box gives a null id, which becomes an empty string without a lookup.
            return key == null ? string.Empty : Localisation.GetString(key);
        }

        public string GetNextStringId(string boxId)
        {
            if (!_boxIds.Contains(boxId))
            {
                return null;
            }

            if (!_enumerators.ContainsKey(boxId))
            {
                _enumerators[boxId] = 0;
            }
            var strings = _keys[_boxIds.IndexOf(boxId)].Split(';');
            // Returns the current key and then advances. For example, "a;b;c" yields a, b, c and
            // then a again, because the counter is reset once it reaches the key count.
            var result = strings[_enumerators[boxId]++];

            if (_enumerators[boxId] >= strings.Length)
                _enumerators[boxId] = 0;

            return result;
        }
        public string GetNextString()
        {
            // Uses the first box id, and First throws when _boxIds is empty.
            return GetNextString(_boxIds.First());
        }

        public string GetRandomString(string boxId)
        {
            if (!_boxIds.Contains(boxId))
                return string.Empty;
            
            if (!_enumerators.ContainsKey(boxId))
                _enumerators[boxId] = 0;

            var strings = _keys[_boxIds.IndexOf(boxId)].Split(';');
            var randomBoxTextIndex = Random.Range(0, strings.Length);

            return Localisation.GetString(strings[Mathf.Clamp(randomBoxTextIndex, 0, strings.Length - 1)]);
        }
        public string GetRandomString()
        {
            // Also uses the first box, so an empty _boxIds throws here as well.
            return GetRandomString(_boxIds.First());
        }
    }
}
