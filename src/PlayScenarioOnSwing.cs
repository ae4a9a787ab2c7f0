/*
 * Plays scenarios when a pendulum swings hard enough. Each frame, the upper hinge's angle is
 * compared with the previous frame's angle. When its sign flips, the joint's absolute speed
 * becomes Velocity and the triggers are checked again. After a scenario plays, no other scenario
 * plays until a sign flip at or below _settleThreshold re-arms the component. Entries are chosen
 * either in list order or by taking the highest threshold the swing exceeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LostInBardo
{
    public class PlayScenarioOnSwing : MonoBehaviour
    {
        [Serializable]
        public class ScenarioOnShakeEntry
        {
            public ScenarioData Scenario;
            /// <summary>
            /// For this entry to be chosen, the speed at a sign flip must be strictly greater than
            /// this value.
            /// </summary>
            public float VelocityThreshold = 5;
        }

        [Header("Нужно указать верхний шарнир маятника, чтобы выяснять его интенсивность:")]
        [SerializeField] private HingeJoint2D _upperJoint;

        [Header("Два режима проигрывания сценариев (см. справку):")]
        [SerializeField] private bool _playSequentially;

        private bool _isTriggered;
        private int _nextSequenceIndex = 0;
        private float _previousAngle = 0;

        [Header("При какой интенсивности раскачивания считать, что предмет остановился%")]
        [SerializeField] private float _settleThreshold = 10;

        [Header("Сюда пихать варианты сценариев и их пороговые значения:")]
        [SerializeField] private List<ScenarioOnShakeEntry> _entries = new List<ScenarioOnShakeEntry>();

        public float Velocity { get; private set; }
        public bool IsTriggered { get { return _isTriggered; } }

        void Awake()
        {
            _nextSequenceIndex = 0;
        }

        private void Update()
        {
            if (_upperJoint == null)
            {
                Debug.LogError("[PlayScenarioOnShake] Can't find joint! ");
                return;
            }

            // Speed is sampled only when the angle's sign flips, as the pendulum swings past zero.
            // Between crossings, Velocity keeps the value from the last crossing.
            if ((Mathf.Sign(_previousAngle) != Mathf.Sign(_upperJoint.jointAngle)))
            {
                Velocity = Mathf.Abs(_upperJoint.jointSpeed);
                RecalculateTriggers(Velocity);
            }
            
            _previousAngle = _upperJoint.jointAngle;
        }

        private void RecalculateTriggers(float velocity)
        {
            // Re-arming and selection happen in the same call. With the default values of 10 and
            // 5, a crossing at speed 7 re-arms the component and then plays a scenario straight
            // away.
            if (_isTriggered && velocity <= _settleThreshold)
            {
                _isTriggered = false;
            }

            if (_isTriggered)
            {
                return;
            }

            // While an event is in progress, nothing plays and the sequence index does not
            // advance.
            if (InterfaceManager.Instance.EventInProgress)
            {
                return;
            }

            if (_playSequentially)
            {
                SelectAndPlaySequential(velocity);
            }
            else
            {
                SelectAndPlayNonSequential(velocity);
            }
        }

        private void SelectAndPlaySequential(float velocity)
        {
            if (!_entries.Any())
            {
                return;
            }

            // After the last entry, the next crossing that gets this far only rewinds to the first
            // entry and plays nothing.
            if (_nextSequenceIndex > _entries.Count - 1)
            {
                _nextSequenceIndex = 0;
                return;
            }

            var entry = _entries[_nextSequenceIndex];
            // Only the current entry is considered. A crossing below its threshold leaves the
            // index where it is.
            if (velocity > entry.VelocityThreshold && entry.Scenario != null)
            {
                _isTriggered = true;
                _nextSequenceIndex++;
                entry.Scenario.Execute(null, false);
            }
        }

        private void SelectAndPlayNonSequential(float velocity)
        {
            if (!_entries.Any())
            {
                return;
            }

            ScenarioOnShakeEntry biggestEntry = null;
            // Picks the highest threshold that the velocity exceeds; for example, thresholds 5, 10
            // and 20 at velocity 12 pick the entry with 10. Because the comparison is strict, the
            // earlier entry wins when thresholds are equal.
            foreach (var entry in _entries)
            {
                if (velocity > entry.VelocityThreshold)
                {
                    if (biggestEntry == null)
                    {
                        biggestEntry = entry;
                    }
                    else if (entry.VelocityThreshold > biggestEntry.VelocityThreshold)
                    {
                        biggestEntry = entry;
                    }
                }
            }

            // If the chosen entry has no scenario, nothing plays and the component stays
            // un-triggered, even when weaker entries have scenarios.
            if (biggestEntry != null && biggestEntry.Scenario != null)
            {
                _isTriggered = true;
                biggestEntry.Scenario.Execute(null, false);
            }
        }
    }
}
