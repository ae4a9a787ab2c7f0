/*
 * Timeline action that moves its actor by a fixed 2D offset, either at once or linearly over the
 * event duration. OnStart records the start and target positions and a speed, OnUpdate
 * interpolates from the elapsed time, and OnStop snaps to the target. When the actor carries a
 * ProCamera2D, the camera is moved instead of the transform, and an attached parallax has its root
 * shifted by the offset, which only the instant path passes.
 */
namespace LostInBardo
{
    using Com.LuisPedroFonseca.ProCamera2D;

    using JetBrains.Annotations;

    using UnityEngine;

    public class ShiftEvent : EventAction
    {
        /// <summary>
        /// Value to be shifted by.
        /// </summary>
        [SerializeField]
        private Vector2 _shift;

        /// <summary>
        /// If <see langword="true"/>, the shift is instantenous.
        /// </summary>
        [SerializeField]
        private bool _instant;

        private Vector3 _from;
        private Vector3 _to;
        private float _start;

        private float _journeyLength;
        private float _speed;

        protected override string TimelineDescription
        {
            get
            {
                return Actor.IsNull ? "Empty shift event" : "Shift object " + Actor.Name;
            }
        }

        public override float Duration
        {
            get
            {
                return _instant ? 0f : _duration;
            }
        }

        protected override void OnStart(float startTime)
        {
            _start = startTime;

            var gameObject = Actor.GameObject;
            if (gameObject == null)
            {
                Debug.LogError("[SCENARIO][SimpleTransposition] No ACTOR set!");
                return;
            }

            var toPos = new Vector3(_shift.x, _shift.y, 0f);

            if (_instant)
            {
                SetPosition(gameObject.transform.position + toPos, toPos);
            }
            else
            {
                _from = gameObject.transform.position;
                _to = _from + toPos;

                _journeyLength = Vector3.Distance(_from, _to);
                // Speed times elapsed time divided by the length gives the same fraction as
                // elapsed over Duration; e.g. offset (3,4) over 2 s gives length 5 and speed 2.5,
                // so at 1 s the fraction is 0.5.
                _speed = _journeyLength / Duration;
            }
        }

        protected override void OnUpdate(ref float currentTime)
        {
            if (Actor.IsNull || _instant) return;

            var distCovered = (currentTime - _start) * _speed;
            // The fraction is not clamped here, but Vector3.Lerp clamps it to 0..1 itself.
            var fracJourney = distCovered / _journeyLength;

            SetPosition(Vector3.Lerp(_from, _to, fracJourney), Vector2.zero);
        }

        private void SetPosition(Vector3 pos, Vector2 shift)
        {
            var gameObject = Actor.GameObject;

            var camera = gameObject.GetComponent<ProCamera2D>();
            if (camera)
            {
                camera.MoveCameraInstantlyToPosition(pos);

                var parallax = camera.GetComponent<ProCamera2DParallax>();
                if (parallax)
                {
                    parallax.ShiftRootPosition(shift);
                }
            }
            else
            {
                gameObject.transform.position = pos;
            }
        }

        protected override void OnStop()
        {
            if (Actor.IsNull || _instant) return;

            SetPosition(_to, Vector2.zero);
        }
    }
}
