/*
 * Timeline action that moves its actor to a target object's position, either instantly or by
 * linear interpolation over the duration, starting from the actor's current position or from a
 * second object. Only the axes enabled by _affectX and _affectY are written, and z is kept. The
 * target position is read on every update, so a moving target is followed, and OnStop snaps to it.
 */
namespace LostInBardo
{
    using UnityEngine;

    public class SimpleTranspositionEvent : EventAction
    {
        [SerializeField]
        private Transform _transformFrom;

        [SerializeField]
        private Transform _transformTo;

        [SerializeField]
        private WeakGameObject _posFrom;

        [SerializeField]
        private WeakGameObject _posTo;

        [SerializeField]
        private bool _instant;

        [SerializeField]
        private bool _useCurrentPosition = true;

        [SerializeField]
        private bool _affectX = true;

        [SerializeField]
        private bool _affectY = true;

        private Vector3 _from;
        private float _start;

        protected override string TimelineDescription
        {
            get
            {
                return
                    Actor.IsNull ?
                    "Empty move event" :
                    "Move object " + Actor.Name + (_useCurrentPosition ? string.Empty : " from " + _posFrom.Name) + " to " + _posTo.Name;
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

            // check if the positions exist
            if (_posTo.GameObject == null || (!_useCurrentPosition && _posFrom.GameObject == null))
            {
                return;
            }

            if (Duration <= 0f)
            {
                SetPosition(_posTo.GameObject.transform.position);
            }
            else
            {
                if (Actor.GameObject == null)
                {
                    Debug.LogError("[SCENARIO][SimpleTransposition] No ACTOR set!");
                    return;
                }

                // The start point is captured once here, while the end point is read again each
                // frame.
                _from = _useCurrentPosition ? Actor.GameObject.transform.position : _posFrom.GameObject.transform.position;
            }
        }

        protected override void OnUpdate(ref float currentTime)
        {
            if (Actor.IsNull || Duration <= 0f) return;

            // The fraction is elapsed time over duration, clamped to 0..1; e.g. with a duration of
            // 2 s and 0.5 s elapsed, the actor is a quarter of the way there.
            var fraction = Mathf.Clamp01((currentTime - _start) / Duration);
            SetPosition(Vector3.Lerp(_from, _posTo.GameObject.transform.position, fraction));
        }

        protected override void OnStop()
        {
            if (Actor.IsNull || Duration <= 0f) return;

            SetPosition(_posTo.GameObject.transform.position);
        }

        /// <summary>
        /// Takes a Vector2, so any z in the argument is dropped and the transform's own z remains.
        /// </summary>
        private void SetPosition(Vector2 pos)
        {
            var tform = Actor.GameObject.transform;

            var localPos = tform.position;
            if (_affectX) localPos.x = pos.x;
            if (_affectY) localPos.y = pos.y;
            tform.position = localPos;
        }
    }
}
