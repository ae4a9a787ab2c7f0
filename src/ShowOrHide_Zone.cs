/*
 * Trigger zone that fades a sprite as the player walks through: entering fades it from black to
 * clear, and leaving fades it from clear to black, each over 0.4 seconds. The _inside flag keeps
 * enter and exit paired, and OnTriggerStay2D retries entry for a player who is already overlapping
 * but whose entry was ignored. A player whose TargetReached is set is ignored on both enter and
 * exit.
 */
namespace LostInBardo
{
    using System.Collections;

    using UnityEngine;

    public class ShowOrHide_Zone : MonoBehaviour
    {
        [SerializeField]
        private bool _fadeInitiallyHidden;

        public SpriteRenderer fadePicture;

        private bool _inside;

        public void Awake()
        {
            fadePicture.gameObject.SetActive(!_fadeInitiallyHidden);
        }

        public void OnTriggerEnter2D(Collider2D other)
        {
            PlayerController character = other.GetComponent<PlayerController>();
            if (_inside || character == null || character.TargetReached)
            {
                return;
            }

            _inside = true;
            StartCoroutine(FadeIn(0.4f));
        }

        public void OnTriggerStay2D(Collider2D other)
        {
            if (_inside)
            {
                return;
            }

            OnTriggerEnter2D(other);
        }

        public void OnTriggerExit2D(Collider2D other)
        {
            PlayerController character = other.GetComponent<PlayerController>();
            if (!_inside || character == null || character.TargetReached)
            {
                return;
            }

            _inside = false;
            StartCoroutine(FadeOut(0.4f));
        }

        public IEnumerator FadeIn(float speed)
        {
            yield return StartCoroutine(Fade(fadePicture, speed, Color.black, Color.clear));
        }

        public IEnumerator FadeOut(float speed)
        {
            yield return StartCoroutine(Fade(fadePicture, speed, Color.clear, Color.black));
        }

        private IEnumerator Fade(SpriteRenderer mat, float duration, Color startColor, Color endColor)
        {
            // A fade whose target colour is already reached is skipped, so a repeated enter or
            // exit does not flash the sprite back to its start colour.
            if (mat.color == endColor)
            {
                yield break;
            }

            float start = Time.time;
            float elapsed = 0.0f;

            while (elapsed < duration)
            {
                elapsed = Time.time - start;
                // Clamping keeps the last frame, where elapsed may overshoot the duration, at
                // exactly the end colour.
                float normalisedTime = Mathf.Clamp(elapsed / duration, 0.0f, 1.0f);
                mat.color = Color.Lerp(startColor, endColor, normalisedTime);
                yield return null;
            }
        }
    }
}
