/*
 * Shows a pepper in a UI book that swaps sprite on hover and, when clicked, gives the red pepper
 * item once for the whole save. Awake hides it when its entry in the common autosave is not
 * enabled. Update tests the mouse against the 2D collider through the UI camera on every frame
 * while the object is active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LostInBardo
{
    public class BookPepper : MonoBehaviour
    {
        private const string SaveKey = "BookPepper";

        [SerializeField]
        private Sprite _default;

        [SerializeField]
        private Sprite _mouseOverImage;

        private Image _image;
        private Collider2D _collider;

        private bool _mouseOver;

        private void Awake()
        {
            _image = GetComponent<Image>();
            _collider = GetComponent<Collider2D>();

            var values = SaveSystem.Instance.GetObjectFromAutosave("Common", SaveKey);
            if (!values.Enabled)
            {
                gameObject.SetActive(false);
            }
        }

        private void Update()
        {
            Vector2 worldPoint = InterfaceManager.Instance.UiCamera.ScreenToWorldPoint(Input.mousePosition);

            bool overlaps = _collider.OverlapPoint(worldPoint);

            // Sprites change only on the enter and leave transitions, which _mouseOver tracks.
            if (overlaps)
            {
                if (!_mouseOver)
                {
                    _image.sprite = _mouseOverImage;
                }

                _mouseOver = true;
            }
            else
            {
                if (_mouseOver)
                {
                    _image.sprite = _default;
                }

                _mouseOver = false;
            }

            // Taking the pepper sends the time since the Total timer started and writes false to
            // the autosave entry so that Awake hides it next time. It then deactivates the object.
            if (_mouseOver && Input.GetMouseButtonDown(0))
            {
                InventoryData.Instance.PutItemToInventory("01_Kit_RedPepper");
                var fromBeginning = AnalyticsHelper.Instance.GetTimerValue("Total");
                AnalyticsSender.Instance.SendEvent("pepper_taken", new Dictionary<string, object> { { "time_from_beginning", fromBeginning } });
                SaveSystem.Instance.ModifyAutoSave("Common", SaveKey, false);
                gameObject.SetActive(false);
            }
        }
    }
}
