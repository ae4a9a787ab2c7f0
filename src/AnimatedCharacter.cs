/*
 * Drives a character's Animator from PolyNav navigation events. Setting TargetPos requests a path,
 * and the navigator callbacks subscribed in Awake (started, point reached, reached, invalid)
 * switch the walking bools, vertical triggers and facing. They also set the TargetReached and
 * TargetInvalid flags, which other code can poll. An instance or static fast-movement flag raises
 * SpeedFactor, and each Update copies that value to the Animator speed. Awake must run before
 * TargetPos or any play method is used, because it fills the animator and navigator references.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace LostInBardo
{
    [RequireComponent(typeof(Animator))]
    public class AnimatedCharacter : PolyNavAgent
    {
        [Header("Vertical move animation triggers")]
        [SerializeField]
        private float _verticalMoveDiff = 2.5f;
	
        [SerializeField]
        private float _verticalMoveIgnore = 1f;
	
        [SerializeField]
        private float _fastMovementFactor = 2f;
	
        private const string IdleKey = "idle";

        private const string HandsWarmingTriggerKey = "StartWarmUpHands";

        private const string WalkingKey = "walking";

        private const string WalkingVerticalKey = "walking_vertical";

        private const string WalkingUpKey = "walking_up";

        private const string WalkingDownKey = "walking_down";
	
        private Animator _anim;

        private Vector2 _targetPos;
        
        private Vector2 _prevPoint;
        
        private Collider2D _collider;
        
        private bool _fastMovement;

        /// <summary>
        /// Static, so it affects every AnimatedCharacter and is untouched by the per-move resets of
        /// _fastMovement.
        /// </summary>
        private static bool _permanentFastMovement;

        private PolyNavAgent _navigator;

        public Vector2 TargetPos
        {
            get { return _targetPos; }
            set
            {
                // Flags and the hands-warming trigger are reset only for a new position, but
                // SetDestination below runs even for the same one.
                if (_targetPos != value)
                {
                    Animator.ResetTrigger(HandsWarmingTriggerKey);

                    TargetReached = false;
                    TargetInvalid = false;
                    _targetPos = value;
                }

                _navigator.SetDestination(value);
            }
        }

        public bool FastMovement
        {
            // True if either this instance's flag or the shared static flag is set; the setter
            // changes only the instance flag.
            private get { return _fastMovement || PermanentFastMovement; }
            set { _fastMovement = value; }
        }

        public static bool PermanentFastMovement
        {
            get { return _permanentFastMovement; }
            set { _permanentFastMovement = value; }
        }

        public bool TargetReached { get; set; }
        public bool TargetInvalid { get; set; }

        public Bounds GetBounds()
        {
            return _collider.bounds;
        }

        public Animator Animator => _anim;

        protected override float SpeedFactor
        {
            get
            {
                return FastMovement ? _fastMovementFactor : 1f;
            }
        }

        protected virtual void Awake()
        {
            base.Awake();
            _anim = GetComponentInChildren<Animator>();
            _navigator = GetComponent<PolyNavAgent>();

            _navigator.OnDestinationReached += OnDestinationReached;
            _navigator.OnDestinationInvalid += OnDestinationInvalid;
            _navigator.OnNavigationStarted += OnNavigationStarted;
            _navigator.OnNavigationPointReached += OnNavigationPointReached;
            _collider = GetComponent<Collider2D>();
        }

        public void PlayState(int stateHash)
        {
            // Starts the state on layer 0 at normalized time 1, its end, rather than from the
            // beginning.
            Animator.Play(stateHash, 0, 1.0f);
        }

        public void PlayIdle()
        {
            Animator.ResetTrigger(HandsWarmingTriggerKey);
            Animator.Play(IdleKey, 0, 1.0f);
        }

        public void Stop()
        {
            _navigator.Stop();
            // Calls the arrival handler directly so flags and walking bools clear as if the goal
            // had been reached.
            OnDestinationReached();
        }

        public virtual Transform GetBubbleLocator()
        {
            return transform;
        }

        protected virtual void SetWalkingDirection(Vector2 nextPoint)
        {
            if (nextPoint == _prevPoint)
            {
                return;
            }

            // Facing follows the x change since the previous point; Mathf.Sign returns 1 for zero,
            // so a purely vertical step sets scale x to 1.
            float orientation = Mathf.Sign(nextPoint.x - _prevPoint.x);
            transform.localScale = new Vector3(orientation, 1f, 1f);

            // With the defaults 2.5 and 1: from (0,0), a next point of (1,3) is 1 across and 3 up,
            // so walking_vertical and walking_up are set; (4,3) is 4 across, so walking_vertical
            // is cleared.
            if (Mathf.Abs(transform.position.x - nextPoint.x) <= _verticalMoveDiff && Mathf.Abs(transform.position.y - nextPoint.y) > _verticalMoveIgnore)
            {
                _anim.SetBool(WalkingVerticalKey, true);
                _anim.SetTrigger(transform.position.y <= nextPoint.y ? WalkingUpKey : WalkingDownKey);
            }
            else
            {
                _anim.SetBool(WalkingVerticalKey, false);
            }

            _prevPoint = nextPoint;
        }

        protected virtual void OnNavigationPointReached(Vector2 nextPoint)
        {
            // Without a pending path, turns toward the navigator's primeGoal instead of the point
            // passed in.
            SetWalkingDirection(_navigator.pathPending ? nextPoint : _navigator.primeGoal);
        }
        
        protected virtual void OnNavigationStarted()
        {
            TargetReached = false;
            // Seeding _prevPoint with the current position makes the first facing relative to
            // where the walk starts.
            _prevPoint = transform.position;

            SetWalkingDirection(_navigator.nextPoint);
            _anim.SetBool(WalkingKey, true);
        }

        protected virtual void OnDestinationReached()
        {
            TargetReached = true;
            FastMovement = false;
            _anim.SetBool(WalkingKey, false);
            _anim.SetBool(WalkingVerticalKey, false);
        }

        protected virtual void OnDestinationInvalid()
        {
            TargetInvalid = true;
            FastMovement = false;
            _anim.SetBool(WalkingKey, false);
            _anim.SetBool(WalkingVerticalKey, false);
        }

        public void StopAndSetAnimationTrigger(string trigger)
        {
            Debug.Log("[PlayerController] set animation trigger " + trigger);
            _navigator.Stop();

            TargetReached = true;
            // Writes the backing field rather than TargetPos, so no new destination is requested.
            _targetPos = transform.position;

            _anim.ResetTrigger("Skip");
            _anim.SetTrigger(trigger);
        }

        [UsedImplicitly]
        void Update()
        {
            _anim.speed = SpeedFactor;
        }
    }
}
