/*
 * Drives an Animator from a timeline event. On start it fires a trigger or plays a state by name
 * or hash. On stop it can fire a second trigger and move the player's root onto the animator's
 * offset position. The Animator is looked up on every call, from a named scene object, the player,
 * or the event's actor. Optionally the player is turned to face left or right by the sign of its X
 * scale before anything is played.
 */
using UnityEngine;

namespace LostInBardo {
    public class CharacterAnimEvent : EventAction {
        enum AnimationType {
            Trigger,
            PlayState
        }

        [SerializeField]
        private string _triggerOnStart;
        [SerializeField]
        private string _triggerOnStop;
        [SerializeField]
        private int _hashToPlay;

        [SerializeField]
        private bool _animatePlayer;

        [SerializeField]
        private bool _manualSetup;
        [SerializeField]
        private string _manualObjectName;

        [SerializeField]
        private bool _changeDirection;
        [SerializeField]
        private bool _lookingRight;

        [SerializeField]
        private bool _resetPlayerPosition;

        [SerializeField]
        private AnimationType _type;


        #region EventAction
        protected override string TimelineDescription {
            get {
                return "Animation " + _triggerOnStart;
            }
        }

        protected override void OnStart(float startTime) {
            if(_changeDirection) {
                // Only the X scale is set. Y and Z are forced to 1, so any other scale on the
                // player is replaced.
                PlayerController.Instance.transform.localScale = new Vector3(_lookingRight ? 1 : -1, 1, 1);
            }

            // _triggerOnStart is used in both modes: as a trigger name, or as a state name when no
            // hash is set.
            switch(_type) {
                case AnimationType.Trigger:
                    SetTrigger(_triggerOnStart);
                    break;
                case AnimationType.PlayState:
                    PlayState(_triggerOnStart);
                    break;
            }
        }

        protected override void OnStop() {
            // Moves the player root to where the animated child ended up, then zeroes the child's
            // local offset. The character keeps its world position but the offset now lives on the
            // root.
            if(_resetPlayerPosition) {
                PlayerController.Instance.transform.position = PlayerController.Instance.Animator.transform.position;
                PlayerController.Instance.Animator.transform.localPosition = Vector3.zero;
            }

            if(!string.IsNullOrEmpty(_triggerOnStop)) {
                SetTrigger(_triggerOnStop);
            }
        }
        #endregion

        private void PlayState(string trigger) {
            if(string.IsNullOrEmpty(trigger)) {
                return;
            }

            var animator = GetAnimator();
            // A non-zero _hashToPlay takes priority over the name. Zero means no hash is set.
            if(_hashToPlay != 0) {
                animator.Play(_hashToPlay);
            } else {
                animator.Play(trigger);
            }
        }

        private void SetTrigger(string trigger) {
            if(string.IsNullOrEmpty(trigger)) {
                return;
            }

            var animator = GetAnimator();
            // The trigger fires only if the controller has a Trigger parameter with exactly this
            // name. Otherwise nothing happens and no warning is logged.
            for(int i = 0; i < animator.parameterCount; ++i) {
                var param = animator.parameters[i];
                if(param.type == AnimatorControllerParameterType.Trigger && param.name == trigger) {
                    animator.SetTrigger(param.nameHash);
                }
            }
        }

        private Animator GetAnimator() {
            // Precedence: a named object found by GameObject.Find when manual setup is on and a
            // name is given, else the player's animator object when _animatePlayer is set, else
            // the actor.
            var obj = _manualSetup && !string.IsNullOrEmpty(_manualObjectName)
                ? GameObject.Find(_manualObjectName)
                : (_animatePlayer ? PlayerController.Instance.Animator.gameObject : Actor.GameObject);

            Animator animator = null;
            // Returns null when no object was found or the object has no Animator component.
            if(obj) {
                animator = obj.GetComponent<Animator>();
            }
            return animator;
        }
    }
}
