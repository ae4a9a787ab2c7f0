/*
 * Measures how long the mouse has been idle, in unscaled time, and calls registered handlers when
 * that idle time crosses their thresholds. A handler gets true once when its threshold is reached
 * and false once on the first activity afterwards. Instance points to the last detector that ran
 * Awake.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace LostInBardo
{
    public class InactivityDetector : MonoBehaviour
    {
        /// <summary>
        /// Each pair holds a threshold in seconds and its callback. Duplicates are allowed, and
        /// each is called separately.
        /// </summary>
        private readonly List<KeyValuePair<float, Action<bool>>> _handlers =
            new List<KeyValuePair<float, Action<bool>>>();

        private Vector3 _lastMousePosition;
        private float _timeOfInactivity;

        private static InactivityDetector _instance;
        public static InactivityDetector Instance
        {
            get
            {
                return _instance;
            }
        }

        public float TimeOfInactivity
        {
            get
            {
                return _timeOfInactivity;
            }
        }

        public void AddHandler(float time, Action<bool> handler)
        {
            _handlers.Add(new KeyValuePair<float, Action<bool>>(time, handler));
        }

        /// <summary>
        /// Detects the user activity.
        /// </summary>
        /// <returns><c>true</c> if user is using computer in this frame, <c>false</c> otherwise.</returns>
        private bool DetectUserActivity()
        {
            // Only mouse movement and mouse button presses count as activity; keys do not.
            if (Input.mousePosition != _lastMousePosition)
            {
                _lastMousePosition = Input.mousePosition;
                return true;
            }

            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2))
            {
                return true;
            }

            return false;
        }

        [UsedImplicitly]
        private void Awake()
        {
            _instance = this;
        }

        [UsedImplicitly]
        private void Update()
        {
            // Unscaled time keeps counting even when timeScale pauses the game.
            float dt = Time.unscaledDeltaTime;
            float timer = _timeOfInactivity;

            if (DetectUserActivity())
            {
                timer = 0;
            }
            else
            {
                timer += dt;
            }

            for (int i = 0; i < _handlers.Count; i++)
            {
                var pair = _handlers[i];

                // Comparing the old timer with the new one makes each edge fire once. Example with
                // threshold 10: old 9.99 and new 10.01 call true. A later mouse move with old 15
                // sets the timer to 0 and calls false. Further activity keeps the old value at 0,
                // so nothing repeats.
                if (_timeOfInactivity < pair.Key && timer >= pair.Key)
                {
                    pair.Value.Invoke(true);
                }
                else if (_timeOfInactivity >= pair.Key && timer == 0)
                {
                    pair.Value.Invoke(false);
                }
            }

            // Stored only after the loop, because the loop needs the previous value.
            _timeOfInactivity = timer;
        }
    }
}
