/*
 * Trigger zone that morphs occult item icons and posters while the player stands inside. On entry
 * it plays a vibe pulse, waits _animationDelay seconds, raises the vibe volume for 2.5 seconds,
 * and then starts a forward morph. Update moves a 0–1 parameter through _iconsPostersCurve and
 * writes the result as the blend factor of every material that uses the pyramid shader: on
 * inventory cells, on the dragged item and on the last occult poster. On exit, the lead-in is
 * cancelled, scenarios stop and the morph runs backward to 0. From the second entry on, scenarios
 * also play after their own delays. Which scenarios have played and whether the first entry has
 * happened are both saved.
 */
using System.Collections;
using System.Collections.Generic;
using LostInBardo.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace LostInBardo {
    public class OccultPyramid : Saveable {
        [SerializeField] private TriggerNotifier _triggerNotifier;
        [SerializeField] private Vibe _pyramidVibe;
        [SerializeField] private Animator _signsAnimator;

        [Space(5), Header("Задержка перед анимацией всего")]

        [SerializeField] private float _animationDelay = 1f;

        [Header("Общее время анимации")]
        [SerializeField] private float _forwardAnimationTime = 5f;
        [SerializeField] private float _backwardAnimationTime = 2f;

        [Header("Кривая для интерполяции иконок и постеров")]
        [SerializeField] private AnimationCurve _iconsPostersCurve;
        
        [HideInInspector] public ScenarioData[] Scenarios;
        [HideInInspector] public float[] ScenariosDelays;

        private bool[] _scenariosPlayed;
        private bool _characterIsInside;
        private float _interpolationParam;
        private bool _interpolatingForward;
        private bool _interpolating;
        private Coroutine _animationCoroutine;
        private bool _firstEnter;

        /// <summary>
        /// Item ids whose icons morph inside the pyramid.
        /// </summary>
        private static readonly List<string> OccultItems = new List<string>
        {
            {"01_Kit_SecretReceipt"},
        };

        private static Shader _cachedShader;
        /// <summary>
        /// Caches the result of the shader lookup. While the lookup keeps failing, each access
        /// tries again and logs an error.
        /// </summary>
        private static Shader Shader {
            get {
                if (_cachedShader == null) {
                    _cachedShader = Shader.Find("UI/PyramidMorph");
                }
                if (_cachedShader == null) {
                    Debug.LogError("[OccultPyramid] Failed to find shader 'UI/PyramidCrossfade'!");
                }
                return _cachedShader;
            }
        }

        public static bool IsOccultItem(ItemInteractive item) {
            return OccultItems.Contains(item.Item_Id);
        }

        /// <summary>
        /// Returns null for items that are not occult or that have no alternative sprite; otherwise
        /// returns a new blend material.
        /// </summary>
        public static Material UpdateItemMaterial(ItemInteractive item) {
            if (!IsOccultItem(item)) {
                return null;
            }

            if (item.AlternativeItemSprite == null) {
                Debug.LogError("We need an alternative sprite to interpolate!");
                return null;
            }
            return CreateOccultMaterial(item.InventoryItemSprite, item.AlternativeItemSprite);
        }

        public static Material CreateOccultMaterial(Sprite normalSprite, Sprite alternativeSprite) {
            var mat = new Material(Shader);
            float offsetX, offsetY;
            if (normalSprite != null) {
                // The offset is the alternative sprite's origin relative to the normal sprite's,
                // in UV units of the normal sprite's texture. For example, xMin values of 0 and
                // 256 on a 1024-wide texture give 0.25.
                offsetX = (alternativeSprite.rect.xMin - normalSprite.rect.xMin) / normalSprite.texture.width;
                offsetY = (alternativeSprite.rect.yMin - normalSprite.rect.yMin) / normalSprite.texture.height;
            } else {
                // Without a normal sprite, the alternative sprite's own origin serves as the UV
                // offset.
                offsetX = alternativeSprite.rect.xMin / alternativeSprite.texture.width;
                offsetY = alternativeSprite.rect.yMin / alternativeSprite.texture.height;
            }

            mat.SetVector("_BlendTexOffset", new Vector4(offsetX, offsetY));
            // New materials start fully on the normal sprite.
            mat.SetFloat("_BlendFactor", 0);
            return mat;
        }

        public static void MorphPoster(float value) {
            var lastPoster = InterfaceManager.Instance.LastOccultPoster;
            if (lastPoster != null) {
                TweakInfluence(lastPoster.Image, value);
            }
        }

        private static void TweakInfluence(Image image, float value) {
            var mat = image.material;
            // Images whose material uses a different shader are left unchanged, so callers can
            // pass any image.
            if (mat.shader != Shader) {
                return;
            }
            mat.SetFloat("_BlendFactor", value);
        }

        /// <summary>
        /// Starts one coroutine per scenario, so their delays run at the same time.
        /// </summary>
        private void PlayScenarios() {
            for (var i = 0; i < Scenarios.Length; i++)
                StartCoroutine(PlayScenario(i));
        }

        private void StopScenarios()
        {
            foreach (var item in Scenarios)
            {
                item.Stop();
            }
        }

        private IEnumerator PlayScenario(int i)
        {
            // ScenariosDelays needs an entry for every scenario index.
            var time = Time.time + ScenariosDelays[i];
            while (Time.time <= time)
            {
                yield return null;
                // If the player leaves during the wait, this scenario is cancelled.
                if (!_characterIsInside) yield break;
            }

            if (_scenariosPlayed[i] || !_characterIsInside) yield break;
            // The scenario is marked as played before the poster check. A PlayOnce scenario
            // skipped because a poster was visible therefore never plays later.
            if (Scenarios[i].PlayOnce) _scenariosPlayed[i] = true;
            
            if (!InterfaceManager.Instance.AnyPostersVisible)
                Scenarios[i].Execute();
        }
        
        private void Awake() {
            // OnLoad may later replace this array with saved state.
            _scenariosPlayed = new bool[Scenarios.Length];

            _triggerNotifier.TriggerEnter += OnEnter;
            _triggerNotifier.TriggerExit += OnExit;

            // The vibe fades in and out over the same times as the forward and backward morphs.
            _pyramidVibe.FadeInTime = _forwardAnimationTime;
            _pyramidVibe.FadeOutTime = _backwardAnimationTime;
        }

        private void OnDestroy() {
            _triggerNotifier.TriggerEnter -= OnEnter;
            _triggerNotifier.TriggerExit -= OnExit;
        }

        private void OnEnter(Collider2D coll) {
            if (coll.GetComponent<PlayerController>()) {
                _characterIsInside = true;
                if (_animationCoroutine != null) {
                    StopCoroutine(_animationCoroutine);
                }

				// Because the coroutine is restarted, re-entering during the lead-in starts the
				// delay and volume ramp over from the beginning.
				_animationCoroutine = StartCoroutine(DelayedAnimation());

                // The very first entry only sets the flag, and scenarios play from the second
                // entry on. _firstEnter is saved, so this holds across loads.
                if (!_firstEnter) {
                    _firstEnter = true;
                }
                else {
                    PlayScenarios();
                }
            }
        }

        private void OnExit(Collider2D coll) {
            if (coll.GetComponent<PlayerController>()) {
                _characterIsInside = false;
                if (_animationCoroutine != null) {
                    StopCoroutine(_animationCoroutine);
                    _animationCoroutine = null;
                }
                // The backward morph starts from the current parameter value, so a partial forward
                // morph reverses from where it stopped.
                StopScenarios();
                InterpolateBackward();
            }
        }

        private IEnumerator DelayedAnimation() {
            // Sequence: a single vibe pulse, then a wait of _animationDelay seconds, then 2.5
            // seconds of rising volume while the player stays. The forward morph starts only if
            // the player is still inside at the end.
            _pyramidVibe.PlaySingleVibe();

            yield return new WaitForSeconds(_animationDelay);

            var t = 0f;
            while (t < 2.5f) {
                if (_characterIsInside) _pyramidVibe.VolUp();
                t += Time.deltaTime;
                yield return null;
            }
            
            if (_characterIsInside)
                InterpolateForward();
        }

        private void InterpolateForward() {
            _pyramidVibe.StartVibes();
            _signsAnimator.SetBool("Show_signs", true);

            InventoryData.Instance.SetVibrating(true);

            _interpolatingForward = true;
            _interpolating = true;
        }

        private void InterpolateBackward() {
            _signsAnimator.SetBool("Show_signs", false);

            _pyramidVibe.StopVibes();

            InventoryData.Instance.SetVibrating(false);

            _interpolatingForward = false;
            _interpolating = true;
        }

        private void Update() {
            // When idle, the vibe volume keeps dropping and posters are held at blend 0; icons are
            // reset only while the parameter is above 0.
            if (!_interpolating) {
                _pyramidVibe.VolDown();

                // Just to be safe
                MorphPoster(0);
                if (_interpolationParam > 0) {
                    MorphInventoryIcons(0);
                }
            }
            else {
                if (_interpolatingForward) {
                    _pyramidVibe.VolUp();
                    // The parameter rises from 0 to 1 over _forwardAnimationTime seconds; for
                    // example, 5 seconds at 60 fps adds about 0.0033 per frame. It then stays at 1
                    // with interpolation still active until the player exits.
                    _interpolationParam += Time.deltaTime * (1 / _forwardAnimationTime);
                }
                else {
                    _pyramidVibe.VolDown();
                    _interpolationParam -= Time.deltaTime * (1 / _backwardAnimationTime);
                }

                _interpolationParam = Mathf.Clamp01(_interpolationParam);
                // The curve maps linear progress to the blend factor that icons and the poster
                // share.
                var value = _iconsPostersCurve.Evaluate(_interpolationParam);
                MorphInventoryIcons(value);
                MorphPoster(value);

                // Only a finished backward morph returns the pyramid to the idle branch.
                if (!_interpolatingForward && _interpolationParam <= 0f) {
                    _interpolationParam = 0;
                    _interpolating = false;
                }
            }
        }

        private void MorphInventoryIcons(float value) {
            // For each occult item, the cell image and every animated image are morphed.
            foreach (var cell in InventoryData.Instance.GetInventoryContents()) {
                if (cell.Item != null && IsOccultItem(cell.Item)) {
                    TweakInfluence(cell.Image, value);
                    foreach (var image in cell.AnimatedImages) {
                        TweakInfluence(image, value);
                    }
                }
            }

            var draggedItem = InterfaceManager.Instance.CurrentlyDragged;
            if (draggedItem != null && IsOccultItem(draggedItem)) {
                TweakInfluence(InterfaceManager.Instance.DraggedObjectImage, value);
            }
        }

        private const string ScenariosPlayedKey = "ScenariosPlayed";
        private const string FirstEnterKey = "FirstEnterKey";

        /// <summary>
        /// Stores the played flags and the first-entry flag under the object's name.
        /// </summary>
        public override SaveValues OnSave() {
            var result = new SaveValues(name);
            result.AddBoolArray(ScenariosPlayedKey, _scenariosPlayed);
            result.AddBool(FirstEnterKey, _firstEnter);
            return result;
        }

        public override void OnLoad(SaveValues values) {
			if (values.BoolArrays != null) {
				// Keeps the current array when the save has no bool arrays.
				_scenariosPlayed = values.BoolArrays[ScenariosPlayedKey];
			}
            _firstEnter = values.Bools.GetSafeValue(FirstEnterKey, false);
        }
    }
}
