/*
 * Starts a named analytics timer as an instant, skippable timeline event. It has zero duration, so
 * all of its work happens in OnStart.
 */
using UnityEngine;

namespace LostInBardo {
    class ActivateAnalyticsTimer : EventAction {
        [SerializeField]
        private string _timerName;

        public override float Duration { get { return 0; } }
        public override bool Skipable { get { return true; } }


        protected override void OnStart(float startTime) {
            // The call runs only in play mode, so previewing or scrubbing the timeline in the
            // editor does not start timers.
            if(Application.isPlaying) {
                AnalyticsHelper.Instance.ActivateTimer(_timerName);
            }
        }

        protected override string TimelineDescription {
            get {
                return "Start timer '" + _timerName + "'";
            }
        }
    }
}
