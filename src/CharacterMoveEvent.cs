/*
 * Walks a character to a scene target, or stops it where it stands, and can face it left or right
 * afterwards. The character is the actor, unless the actor is missing or tagged Player, in which
 * case it is the player. When waiting is enabled, OnUpdate holds the timeline clock at StartTime
 * until the character reports that the target was reached or is invalid. It then jumps the clock
 * to EndTime so the event finishes.
 */
using UnityEngine;

namespace LostInBardo {
    public class CharacterMoveEvent : EventAction {
        [SerializeField]
        private bool _makePlayerStop = false;
        [SerializeField]
        private Transform _targetPosition;
        [SerializeField]
        private bool _changeDirection = false;
        [SerializeField]
        private bool _lookingRight = false;
        [SerializeField]
        private bool _waitToFinish = true;
        [SerializeField]
        private WeakGameObject _targetPos;

        private AnimatedCharacter _character;
        #region EventAction
        /// <summary>
        /// _targetPos is read here even when _makePlayerStop is set.
        /// </summary>
        protected override string TimelineDescription {
            get {
                return "Move to " + _targetPos.Name;
            }
        }

        void Awake() {
            Duration = 0.1f; // duration must be bigger than zero - otherwise OnUpdate is not executed at all
        }

        protected override void OnStart(float startTime) {
            _character = Actor.GameObject != null && Actor.GameObject.tag != "Player" ? Actor.GameObject.GetComponent<AnimatedCharacter>() 
                : PlayerController.Instance;

            if(_makePlayerStop) {
                _character.TargetPos = new Vector2(_character.transform.position.x, _character.transform.position.y); // без этого будет ходить до точки старта пока не дойдет
            } else {
                var target = _targetPos.GameObject.transform;
                _character.TargetPos = new Vector2(target.position.x, target.position.y);
            }

            // Only logged here. The wait in OnUpdate also ends on TargetInvalid, so an unreachable
            // target cannot stall the timeline.
            if(_character.TargetInvalid) {
                Debug.LogError("CharacterMoveEvent: target unreachable!");
            }
        }

        protected override void OnUpdate(ref float currentTime) {
            // Stop-mode moves and non-waiting moves just run out their short Duration.
            if(!_makePlayerStop && _waitToFinish) {
                if(_character.TargetReached || _character.TargetInvalid) {
                    currentTime = EndTime;
                } else {
                    // Resetting to StartTime keeps the event from ever reaching its end while the
                    // character is still walking.
                    currentTime = StartTime;
                }
            }
        }

        protected override void OnStop() {
            // Uses Unity's implicit bool on the component, so a destroyed character is skipped.
            if(_changeDirection && _character) {
                _character.transform.localScale = new Vector3(_lookingRight ? 1 :-1, 1, 1);
            }
        }
        #endregion
    }
}
