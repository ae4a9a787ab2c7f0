/*
 * Lets the mouse flick an item. The pointer's screen position is stored when it enters the item.
 * On exit, if the pointer has moved more than 10 pixels, an optional sound plays and the
 * Rigidbody2D gets a velocity. The saved data carries only the object's name.
 */
using UnityEngine;

namespace LostInBardo
{
    [RequireComponent(typeof(Collider2D))]
    public class ShakedItem : Saveable
    {
        [SerializeField] private string _audioClipName;
        [SerializeField] private AudioSource _customAudioSource;

        [Header("Shake settings")]
        [SerializeField] private float _shakePower = 5f;
        [SerializeField] private bool _dontSavePosition = true;

        private float _x;
        private float _y;

        private void OnMouseExit()
        {
			var mousePosVector = new Vector2(Input.mousePosition.x - _x, Input.mousePosition.y - _y);
            if (mousePosVector.magnitude > 10)
            {
                if (!string.IsNullOrEmpty(_audioClipName))
                {
					SoundDispatcher.Instance.PlaySound(_audioClipName, false, _customAudioSource);
                }
                // The velocity is the screen-pixel displacement times _shakePower/100; for
                // example, a move of (30, 40) with power 5 gives (1.5, 2).
                gameObject.GetComponent<Rigidbody2D>().velocity = (_shakePower / 100) * mousePosVector;
            }
        }

        private void OnMouseEnter()
        {
            _x = Input.mousePosition.x;
            _y = Input.mousePosition.y;
        }

        public override SaveValues OnSave()
        {
            return new SaveValues(gameObject.name);
        }

        public override void OnLoad(SaveValues values)
        {
            // When _dontSavePosition is false, the loaded position and rotation are kept as they
            // are.
            if (!_dontSavePosition)
            {
                return;
            }

            // Enforce zero transform
            values.Position = new Vector3();
            values.Rotation = new Quaternion();
        }


    }
}
