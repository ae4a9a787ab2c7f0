/*
 * Sends one analytics event, built from parameters configured in the inspector, when a timeline
 * event starts. Each configured parameter becomes one dictionary entry. Its value is a fixed
 * string, a fixed integer, or the current value of a named timer read from AnalyticsHelper. The
 * finished dictionary is handed to AnalyticsSender. The event takes no time and can be skipped.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

namespace LostInBardo {
    public class AnalyticsEvent : EventAction {
        enum Type {
            String,

            Integer,

            Timer
        }

        /// <summary>
        /// One inspector row. Which value field is read depends on Type; Timer rows reuse
        /// StringValue as the name of the timer.
        /// </summary>
        [System.Serializable]
        struct Param {
            public string Name;
            public Type Type;

            public string StringValue;
            public int IntValue;
        }

        [SerializeField]
        string _eventName;

        [SerializeField]
        List<Param> _params = new List<Param>();


        public override float Duration { get { return 0; } }
        public override bool Skipable { get { return true; } }


        protected override void OnStart(float startTime) {
            // Nothing is built or sent in edit mode or while Unity Analytics is disabled.
            if(Application.isPlaying && Analytics.enabled) {
                var parameters = new Dictionary<string, object>();
                // Parameters are written by indexer, so a later row with the same Name overwrites
                // an earlier one rather than throwing.
                foreach(var param in _params) {
                    switch(param.Type) {
                        case Type.Integer:
                            parameters[param.Name] = param.IntValue;
                            break;
                        case Type.String:
                            parameters[param.Name] = param.StringValue;
                            break;
                        case Type.Timer:
                            parameters[param.Name] = AnalyticsHelper.Instance.GetTimerValue(param.StringValue);
                            break;
                        default:
                            // Any enum value not handled above aborts the event before anything is
                            // sent.
                            throw new System.NotImplementedException("Type=" + param.Type);
                    }
                }

                AnalyticsSender.Instance.SendEvent(_eventName, parameters);
            }
        }

        protected override string TimelineDescription {
            get { return "Send '" + _eventName + "'"; }
        }
    }
}
