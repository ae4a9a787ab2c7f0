/*
 * Fills the Text on the same object with the localised string for Key when Start runs. Calling
 * Localise again reads the string afresh.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LostInBardo {
    [RequireComponent(typeof(Text))]
    public class LocalisableText : MonoBehaviour {
        public string Key;
        private Text _text;

        public void Localise() {
            _text = GetComponent<Text>();
            _text.text = Localisation.GetString(Key);
        }

        private void Start() {
            Localise();
        }
    }
}
