/*
 * Clickable inventory scroll arrow. Hover, press and release switch between three sprites, and a
 * press tells InventoryData which way to scroll and plays the scroll sound. Every mouse handler
 * does nothing while InterfaceManager reports an event in progress. The arrow needs a Collider2D
 * so the mouse callbacks fire, and it expects an Image on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LostInBardo {
    [RequireComponent(typeof(Collider2D))]
    public class InventoryArrow : MonoBehaviour {
        [SerializeField] private Sprite _defaultImage;
        [SerializeField] private Sprite _highLightImage;
        [SerializeField] private Sprite _pressedImage;
        /// <summary>
        /// Passed unchanged to ArrowClicked as the scroll direction.
        /// </summary>
        [SerializeField] private bool _rightArrow;

        private Image _image;

        private bool _mouseOver;

        public bool MouseOver { get { return _mouseOver; } }

        private void Awake() {
            _image = GetComponent<Image>();
        }

        private void OnMouseEnter() {
            if (InterfaceManager.Instance.EventInProgress) {
                return;
            }
            _mouseOver = true;
            _image.sprite = _highLightImage;
        }

        private void OnMouseExit() {
            if (InterfaceManager.Instance.EventInProgress) {
                return;
            }
            _mouseOver = false;
            _image.sprite = _defaultImage;
        }

        private void OnMouseDown() {
            if (InterfaceManager.Instance.EventInProgress) {
                return;
            }
            _image.sprite = _pressedImage;
            InventoryData.Instance.ArrowClicked(_rightArrow);
            SoundDispatcher.Instance.PlaySound("Inventory_Scroll", false);
        }

        private void OnMouseUp() {
            if (InterfaceManager.Instance.EventInProgress) {
                return;
            }
            // After release, shows the highlight sprite if the pointer is still over the arrow,
            // and the default sprite otherwise.
            _image.sprite = _mouseOver ? _highLightImage : _defaultImage;
        }
    }
}
