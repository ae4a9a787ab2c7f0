/*
 * Fades the actor's AudioSource volume over the event's duration, either down to zero or up to a
 * configured level. OnStart caches the source and records the start and target volumes. OnUpdate
 * interpolates between them from the time left, and OnStop snaps to the target so the end volume
 * is exact even if updates are skipped.
 */
using UnityEngine;

namespace LostInBardo {
    public class AudioSourceControlEvent : EventAction {
        [SerializeField]
        private bool _turnOff = true; /// if false - it will turn on by increasing sound volume
        [SerializeField]
        private float _turnOnVol = 1f; /// Final sound volume when sound is turned on

        private AudioSource _cachedSource;
        private float _initVol;
        private float _targetVol;

        #region EventAction
        protected override string TimelineDescription {
            get {
                if(!Actor.IsNull) {
                    return "Toggle " + Actor.Name + " audio";
                } else {
                    return "Toggle AudioSource";
                }
            }
        }

        protected override void OnStart(float startTime) {
            // The cached source from an earlier run stays in use if the actor is now null.
            if(!Actor.IsNull) {
                _cachedSource = Actor.GameObject.GetComponent<AudioSource>();
            }

            // With no source, OnUpdate and OnStop do nothing, because both check the same field.
            if(_cachedSource == null) {
                Debug.LogError("[AudioSourceControlEvent] No audio source on actor.");
                return;
            }

            _initVol = _cachedSource.volume;
            _targetVol = _turnOff ? 0 : _turnOnVol;
        }

        protected override void OnUpdate(ref float currentTime) {
            if(_cachedSource == null) {
                return;
            }

            // Progress runs from 0 at StartTime to 1 at EndTime. For example, with Duration 2,
            // EndTime 10 and currentTime 9.5, t = 1 - 0.5/2 = 0.75, so the volume sits three
            // quarters of the way to the target.
            float t = 1 - (EndTime - currentTime) / Duration;

            _cachedSource.volume = Mathf.Lerp(_initVol, _targetVol, t);
        }

        protected override void OnStop() {
            if(_cachedSource != null) {
                _cachedSource.volume = _targetVol;
            }
        }
        #endregion
    }
}
