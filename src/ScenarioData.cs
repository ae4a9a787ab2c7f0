namespace LostInBardo
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using UnityEngine;

    /// <summary>
    /// A scenario: steps on one timeline that runs from 0 as frames pass. When the last step has
    /// stopped, the scenario is over and onFinish runs once. ScenarioRunner drives it, as assets get
    /// no Update.
    /// </summary>
    public class ScenarioData : ScriptableObject
    {
        /// <summary>
        /// The input-lock key a blocking scenario holds while it runs; ToggleInteraction steps add
        /// and remove the same key.
        /// </summary>
        public static readonly object InteractionBlocker = new object();

        [SerializeField]
        private bool _playOnce;

        [SerializeField]
        private List<EventAction> _actions = new List<EventAction>();

        /// <summary>
        /// Steps in start order; those before _nextAction have started.
        /// </summary>
        private List<EventAction> _timeline;
        private int _nextAction;
        private readonly List<EventAction> _runningActions = new List<EventAction>();
        private float _currentTime;
        private bool _blockInteraction;
        private Action _onFinish;

        public bool InProgress { get; private set; }

        /// <summary>
        /// Read by the callers, which keep track of a scenario that played already.
        /// </summary>
        public bool PlayOnce
        {
            get { return _playOnce; }
        }

        /// <summary>
        /// Runs the scenario from the start; steps at time 0 start at once, so a scenario of
        /// instant steps is over before this returns. A blocking scenario holds InteractionBlocker
        /// until it is over. Executing a running scenario stops it first.
        /// </summary>
        public void Execute(Action onFinish = null, bool blockInteraction = true)
        {
            if (InProgress)
            {
                Stop();
            }

            _onFinish = onFinish;
            _blockInteraction = blockInteraction;
            // OrderBy keeps the list order for equal start times.
            _timeline = _actions.OrderBy(action => action.StartTime).ToList();
            _nextAction = 0;
            _currentTime = 0;
            InProgress = true;

            if (_blockInteraction)
            {
                InterfaceManager.Instance.AddEventInProgress(InteractionBlocker);
            }

            ScenarioRunner.Instance.Add(this);
            Advance();
        }

        /// <summary>
        /// Ends the scenario where it is: running steps get OnStop, the rest never start and
        /// onFinish is not called.
        /// </summary>
        public void Stop()
        {
            if (!InProgress)
            {
                return;
            }

            foreach (var action in _runningActions.ToArray())
            {
                action.StopAction();
            }

            End();
        }

        /// <summary>
        /// Ends the running skippable steps of every running scenario at once and moves each
        /// timeline past them. Returns whether any step was skipped.
        /// </summary>
        public static bool TrySkip()
        {
            var skipped = false;
            foreach (var scenario in ScenarioRunner.Instance.Scenarios)
            {
                skipped |= scenario.SkipRunningActions();
            }

            return skipped;
        }

        internal void Tick(float deltaTime)
        {
            _currentTime += deltaTime;
            Advance();
        }

        private bool SkipRunningActions()
        {
            var skipped = false;
            foreach (var action in _runningActions.Where(action => action.Skipable).ToArray())
            {
                action.StopAction();
                _runningActions.Remove(action);
                _currentTime = Mathf.Max(_currentTime, action.EndTime);
                skipped = true;
            }

            return skipped;
        }

        /// <summary>
        /// Running steps are updated before new ones start, so a step that holds the timeline keeps
        /// later steps from starting. A new step with a duration gets its first OnUpdate at once.
        /// </summary>
        private void Advance()
        {
            foreach (var action in _runningActions.ToArray())
            {
                if (action.Duration > 0)
                {
                    action.UpdateAction(ref _currentTime);
                }
            }

            while (_nextAction < _timeline.Count && _timeline[_nextAction].StartTime <= _currentTime)
            {
                var action = _timeline[_nextAction++];
                action.StartAction(action.StartTime);
                _runningActions.Add(action);

                if (action.Duration > 0)
                {
                    action.UpdateAction(ref _currentTime);
                }
            }

            foreach (var action in _runningActions.Where(action => action.EndTime <= _currentTime).ToArray())
            {
                action.StopAction();
                _runningActions.Remove(action);
            }

            if (_nextAction >= _timeline.Count && _runningActions.Count == 0)
            {
                var onFinish = _onFinish;
                End();

                if (onFinish != null)
                {
                    onFinish();
                }
            }
        }

        private void End()
        {
            _onFinish = null;
            _runningActions.Clear();
            InProgress = false;
            ScenarioRunner.Instance.Remove(this);

            if (_blockInteraction)
            {
                InterfaceManager.Instance.RemoveEventInProgress(InteractionBlocker);
            }
        }
    }
}
