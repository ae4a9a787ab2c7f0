namespace LostInBardo
{
    using UnityEngine;

    /// <summary>
    /// One step of a scenario's timeline. It starts when the timeline reaches StartTime, gets
    /// OnUpdate each frame while it runs (only when Duration is above 0) and stops at EndTime.
    /// Steps are assets, so they reach scene objects through WeakGameObject.
    /// </summary>
    public abstract class EventAction : ScriptableObject
    {
        [SerializeField]
        private WeakGameObject _actor;

        [SerializeField]
        private float _startTime;

        [SerializeField]
        protected float _duration;

        [SerializeField]
        private bool _skipable = true;

        public WeakGameObject Actor
        {
            get { return _actor; }
        }

        public float StartTime
        {
            get { return _startTime; }
        }

        public virtual float Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        public float EndTime
        {
            get { return StartTime + Duration; }
        }

        /// <summary>
        /// A skippable step that is running is ended at once by ScenarioData.TrySkip.
        /// </summary>
        public virtual bool Skipable
        {
            get { return _skipable; }
        }

        /// <summary>
        /// The step's line on the scenario's timeline.
        /// </summary>
        protected virtual string TimelineDescription
        {
            get { return name; }
        }

        internal void StartAction(float startTime)
        {
            OnStart(startTime);
        }

        internal void UpdateAction(ref float currentTime)
        {
            OnUpdate(ref currentTime);
        }

        internal void StopAction()
        {
            OnStop();
        }

        protected virtual void OnStart(float startTime)
        {
        }

        /// <summary>
        /// currentTime is the scenario's timeline: a step may set it back to hold the timeline or
        /// forward to jump it.
        /// </summary>
        protected virtual void OnUpdate(ref float currentTime)
        {
        }

        protected virtual void OnStop()
        {
        }
    }
}
