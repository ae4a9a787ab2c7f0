/*
 * Shows a line of text in the main bubble at a given position and colour, then clears it after
 * _timeToDisplay seconds. Show hands the timing to a coroutine, and only _mainBubble is written
 * here.
 */
using System.Collections;
using LostInBardo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class is responsible for displaying dialogues between two characters
/// </summary>
namespace LostInBardo
{
    public class DialogSystem : MonoBehaviour
    {
        [SerializeField]
        private Text _mainBubble;
        [SerializeField]
        private Text _npcBubble;
        [SerializeField]
        private float _timeToDisplay;
        [SerializeField]
        private Collider2D _collider;

        [SerializeField]
        private Color _mainBubbleColor;
        [SerializeField]
        private Color _npcBubbleColor;

        private void Show(string text, Color color, Vector3 pos)
        {
            StartCoroutine(ShowTimed(text, color, pos, _timeToDisplay));
        }

        private IEnumerator ShowTimed(string text, Color color, Vector3 pos, float timeToDisp)
        {
            _mainBubble.text = text;
            _mainBubble.transform.position = pos;
            _mainBubble.color = color;
            float startTime = 0;
            // Elapsed time is summed from scaled Time.deltaTime, so a time scale of zero keeps the
            // text on screen.
            while (startTime < timeToDisp)
            {
                startTime += Time.deltaTime;
                yield return null;
            }  

            // Overlapping calls are not cancelled: each one clears the text when its own timer
            // ends, even text set by a later call.
            _mainBubble.text = string.Empty;
        }
    }
}
