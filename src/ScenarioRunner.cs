namespace LostInBardo
{
    using System.Collections.Generic;

    using UnityEngine;

    /// <summary>
    /// Drives the running scenarios each frame, as ScenarioData assets get no Update. Made on demand
    /// on an object of its own that survives scene loads.
    /// </summary>
    public class ScenarioRunner : MonoBehaviour
    {
        private static ScenarioRunner _instance;

        private readonly List<ScenarioData> _scenarios = new List<ScenarioData>();

        public static ScenarioRunner Instance
        {
            get
            {
                if (_instance == null)
                {
                    var runner = new GameObject("ScenarioRunner");
                    DontDestroyOnLoad(runner);
                    _instance = runner.AddComponent<ScenarioRunner>();
                }

                return _instance;
            }
        }

        public IEnumerable<ScenarioData> Scenarios
        {
            get { return _scenarios.ToArray(); }
        }

        public void Add(ScenarioData scenario)
        {
            _scenarios.Add(scenario);
        }

        public void Remove(ScenarioData scenario)
        {
            _scenarios.Remove(scenario);
        }

        /// <summary>
        /// Scaled time, so scenarios pause with the game. A scenario that ended during this loop
        /// is passed over.
        /// </summary>
        private void Update()
        {
            foreach (var scenario in _scenarios.ToArray())
            {
                if (scenario.InProgress)
                {
                    scenario.Tick(Time.deltaTime);
                }
            }
        }
    }
}
