/*
 * Saves and restores selected visual and audio state of one object as a Saveable. The state covers
 * sprite alpha as on/off, sprite or UI image colour as a hex string, the layer-0 animator state,
 * audio volume, and whether to disable the animator on load. Awake caches only the components
 * whose flags are set, and OnSave and OnLoad use those cached references. Every saved entry is
 * keyed by a fixed name under the object's name. Colours go through ColorToString and
 * StringToColor, which round-trip at 8 bits per channel.
 */
using UnityEngine;
using UnityEngine.UI;
using LostInBardo;
using System.Globalization;

namespace LostInBardo {
    public class SaveableItem : Saveable {
        [SerializeField]
        private bool _disableAnimatorOnLoad;
        [SerializeField]
        private bool _restoreColor;
        [SerializeField]
        private bool _restoreAnimatorState;
        [SerializeField]
        private bool _restoreAlpha;
        [SerializeField]
        private bool _restoreAudioSourceVolume;

        private SpriteRenderer _spriteRenderer;
        private AudioSource _audioSource;
        private Image _image;
        private Animator _animator;

        public bool RestoreAudioSourceVolume { get { return _restoreAudioSourceVolume; } }

        /// <summary>
        /// Flags are read here only, so changing them after Awake does not fetch the components
        /// they need.
        /// </summary>
        private void Awake() {
            if(_restoreColor || _restoreAlpha) {
                _spriteRenderer = GetComponent<SpriteRenderer>();
            }

            if(_restoreColor) {
                _image = GetComponent<Image>();
            }

            if(_restoreAnimatorState || _disableAnimatorOnLoad) {
                _animator = GetComponent<Animator>();
            }

            if(_restoreAudioSourceVolume) {
                _audioSource = GetComponent<AudioSource>();
                // Volume restoring also makes sure a SoundFader component exists on the object.
                var fader = gameObject.GetComponent<SoundFader>();
                if(!fader) {
                    gameObject.AddComponent<SoundFader>();
                }
            }
        }

        public override SaveValues OnSave() {
            var saveValues = new SaveValues(gameObject.name);

            if(_restoreAlpha && _spriteRenderer != null) {
                // Alpha is reduced to visible or hidden. A value like 0.4 saves as true and loads
                // back as 1.
                saveValues.AddBool("SpriteRenderer", _spriteRenderer.color.a > 0);
            }

            if(_restoreColor) {
                if(_spriteRenderer != null) {
                    // The key matches the alpha entry but lives in Strings rather than Bools, so
                    // the two do not collide.
                    saveValues.AddString("SpriteRenderer", ColorToString(_spriteRenderer.color));
                }

                if(_image != null) {
                    saveValues.AddString("Image", ColorToString(_image.color));
                }
            }

            if(_restoreAnimatorState && _animator != null) { //sometimes (what the fuck?) it is NULL
                // fullPathHash identifies the state by its full path on layer 0, and is what
                // OnLoad passes to Animator.Play.
                saveValues.AddInt("Animator", _animator.GetCurrentAnimatorStateInfo(0).fullPathHash);
            }

            if(_restoreAudioSourceVolume) {
                // The invariant culture keeps the decimal point the same on every locale, matching
                // the parse in OnLoad.
                saveValues.AddString("AudioSource", _audioSource.volume.ToString(CultureInfo.InvariantCulture));
            }

            // Always written, so data saved here always has a Bools dictionary, which OnLoad reads
            // without a null check.
            saveValues.AddBool("_disableAnimatorOnLoad", _disableAnimatorOnLoad);

            return saveValues;
        }

        public override void OnLoad(SaveValues values) {
            // The field is overwritten from the save. A missing entry turns the flag off.
            _disableAnimatorOnLoad = values.Bools.ContainsKey("_disableAnimatorOnLoad") && values.Bools["_disableAnimatorOnLoad"];
            if(_disableAnimatorOnLoad && _animator != null) {
                _animator.enabled = false;
            }

            if(_restoreAlpha && _spriteRenderer != null && values.Bools.ContainsKey("SpriteRenderer")) {
                var color = _spriteRenderer.color;
                _spriteRenderer.color = new Color(color.r, color.g, color.b, values.Bools["SpriteRenderer"] ? 1 : 0);
            }

            if(_restoreColor) {
                if(_spriteRenderer != null) {
                    string colorStr;
                    // TryGetValue leaves colorStr null when the key is missing, so the colour is
                    // left unchanged.
                    values.Strings.TryGetValue("SpriteRenderer", out colorStr);
                    if(!string.IsNullOrEmpty(colorStr)) {
                        _spriteRenderer.color = StringToColor(colorStr);
                    }
                }

                if(_image != null) {
                    string colorStr;
                    values.Strings.TryGetValue("Image", out colorStr);
                    if(!string.IsNullOrEmpty(colorStr)) {
                        _image.color = StringToColor(colorStr);
                    }
                }
            }

            if(_restoreAnimatorState && _animator != null) {
                int intHash;
                values.Integers.TryGetValue("Animator", out intHash);
                // Zero is treated as nothing saved. Normalized time 1 jumps to the end of the
                // state instead of replaying it.
                if(intHash != 0) {
                    _animator.Play(intHash, 0, 1);
                }
            }

            if(_restoreAudioSourceVolume) {
                string volumeString;
                values.Strings.TryGetValue("AudioSource", out volumeString);
                if(volumeString != null) {
                    float volume;
                    // If parsing fails, volume is 0, so an unparsable string mutes the source.
                    float.TryParse(volumeString, NumberStyles.Float, CultureInfo.InvariantCulture, out volume);
                    _audioSource.volume = volume;
                }
            }
        }

        /// <summary>
        /// Each channel is clamped to 0..1, scaled and truncated. For example, (1, 0.5, 0, 1) gives
        /// 255, 127, 0, 255, which formats as "#FF7F00FF".
        /// </summary>
        private string ColorToString(Color color) {
            byte r = (byte)(Mathf.Clamp01(color.r) * 255f);
            byte g = (byte)(Mathf.Clamp01(color.g) * 255f);
            byte b = (byte)(Mathf.Clamp01(color.b) * 255f);
            byte a = (byte)(Mathf.Clamp01(color.a) * 255f);

            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", r, g, b, a);
        }

        private Color StringToColor(string color) {
            if(!string.IsNullOrEmpty(color)) {
                // Skips the leading '#' and reads two hex digits per channel. "#FF7F00FF" gives
                // back (1, 0.498, 0, 1), so channels can lose a fraction of a step through
                // truncation.
                byte r = byte.Parse(color.Substring(1, 2), System.Globalization.NumberStyles.HexNumber);
                byte g = byte.Parse(color.Substring(3, 2), System.Globalization.NumberStyles.HexNumber);
                byte b = byte.Parse(color.Substring(5, 2), System.Globalization.NumberStyles.HexNumber);
                byte a = byte.Parse(color.Substring(7, 2), System.Globalization.NumberStyles.HexNumber);
                return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
            } else {
                return Color.clear;
            }
        }
    }
}
