using System.Linq;
using LostInBardo;
using PolyNav2D;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace GameTests
{
    /// <summary>
    /// Scenarios (issue 8): steps on one timeline, driven frame by frame by the game's runner.
    /// </summary>
    public class ScenarioTests
    {
        /// <summary>
        /// A step of type T on actor, starting at start; a duration below 0 keeps the step's own.
        /// </summary>
        internal static T Step<T>(string actor, float start, float duration = -1f) where T : EventAction
        {
            var step = ScriptableObject.CreateInstance<T>();
            UnityHost.Set(step, "_actor", new WeakGameObject { Name = actor });
            UnityHost.Set(step, "_startTime", start);
            if (duration >= 0f)
            {
                UnityHost.Set(step, "_duration", duration);
            }

            return step;
        }

        internal static ScenarioData Scenario(params EventAction[] steps)
        {
            var scenario = ScriptableObject.CreateInstance<ScenarioData>();
            UnityHost.Set(scenario, "_actions", steps.ToList());
            return scenario;
        }

        internal static void LoadScene(System.Action build)
        {
            UnityHost.RegisterScene("Test", build);
            SceneManager.LoadScene("Test");
        }

        internal static StateItemVariables Variables(params string[] names)
        {
            var variables = new GameObject("Variables").AddComponent<StateItemVariables>();
            UnityHost.Set(variables, "_variables", names);
            return variables;
        }

        internal static void AssertNear(Vector3 expected, Vector3 actual)
        {
            Assert.True(Vector3.Distance(expected, actual) < 1e-4f, "expected " + expected + ", got " + actual);
        }

        [Fact]
        public void StepsMoveToggleAndSetVariableAndFinishOnce()
        {
            UnityHost.Reset();
            LoadScene(() =>
            {
                new GameObject("Actor");
                new GameObject("Target").transform.position = new Vector3(4f, 2f, 0f);
                new GameObject("Lamp");
                Variables("LampOff");
            });

            var move = Step<SimpleTranspositionEvent>("Actor", 0f, 1f);
            UnityHost.Set(move, "_posTo", new WeakGameObject { Name = "Target" });
            var toggle = Step<ToggleObjectAction>("Lamp", 0.5f);
            UnityHost.Set(toggle, "_enable", false);
            var setVariable = Step<SetVariableAction>(null, 0.25f);
            UnityHost.Set(setVariable, "_variables", new[] { "LampOff" });
            UnityHost.Set(setVariable, "_values", new[] { 1 });
            var scenario = Scenario(toggle, setVariable, move);

            var finished = 0;
            scenario.Execute(() => finished++, false);
            var actor = GameObject.Find("Actor").transform;
            var lamp = GameObject.Find("Lamp");

            UnityHost.Frame(0.25f);
            AssertNear(new Vector3(1f, 0.5f, 0f), actor.position);
            Assert.Equal(1, StateItemVariables.Instance.GetValue("LampOff"));
            Assert.True(lamp.activeSelf);

            UnityHost.Frame(0.25f);
            AssertNear(new Vector3(2f, 1f, 0f), actor.position);
            Assert.False(lamp.activeSelf);

            UnityHost.Frame(0.25f);
            Assert.True(scenario.InProgress);
            Assert.Equal(0, finished);

            UnityHost.Frame(0.25f);
            AssertNear(new Vector3(4f, 2f, 0f), actor.position);
            Assert.False(scenario.InProgress);
            Assert.Equal(1, finished);

            UnityHost.Frames(10);
            Assert.Equal(1, finished);
        }

        [Fact]
        public void CharacterMoveHoldsTheTimelineUntilTheWalkEnds()
        {
            UnityHost.Reset();
            LoadScene(() =>
            {
                new GameObject("Navigation").AddComponent<PolyNav2D.PolyNav2D>();
                new GameObject("Walker").AddComponent<AnimatedCharacter>();
                new GameObject("Goal").transform.position = new Vector3(7f, 0f, 0f);
                Variables("Arrived");
            });
            PolyNav2D.PolyNav2D.current.SetCustomMap(new PolyMap(new Polygon(new[]
            {
                new Vector2(-10f, -10f), new Vector2(10f, -10f), new Vector2(10f, 10f), new Vector2(-10f, 10f)
            }), new Polygon[0]));

            var walk = Step<CharacterMoveEvent>("Walker", 0f);
            UnityHost.Set(walk, "_targetPos", new WeakGameObject { Name = "Goal" });
            var arrived = Step<SetVariableAction>(null, 0.5f);
            UnityHost.Set(arrived, "_variables", new[] { "Arrived" });
            UnityHost.Set(arrived, "_values", new[] { 1 });
            var scenario = Scenario(walk, arrived);
            var walker = GameObject.Find("Walker").GetComponent<AnimatedCharacter>();

            scenario.Execute(null, false);
            // 3.5 units a second: the 7 units take 2 s, far past the step's own 0.1 s and the
            // next step's start at 0.5 s.
            UnityHost.Frames(6, 0.25f);
            Assert.False(walker.TargetReached);
            Assert.Equal(0, StateItemVariables.Instance.GetValue("Arrived"));
            Assert.True(scenario.InProgress);

            UnityHost.Frames(6, 0.25f);
            AssertNear(new Vector3(7f, 0f, 0f), walker.transform.position);
            Assert.Equal(1, StateItemVariables.Instance.GetValue("Arrived"));
            Assert.False(scenario.InProgress);
        }

        [Fact]
        public void SkipEndsASkippableStepAtOnce()
        {
            UnityHost.Reset();
            LoadScene(() =>
            {
                new GameObject("Actor");
                new GameObject("Target").transform.position = new Vector3(4f, 0f, 0f);
            });

            var move = Step<SimpleTranspositionEvent>("Actor", 0f, 10f);
            UnityHost.Set(move, "_posTo", new WeakGameObject { Name = "Target" });
            var finished = 0;
            var scenario = Scenario(move);
            scenario.Execute(() => finished++, false);
            UnityHost.Frame(0.5f);
            var actor = GameObject.Find("Actor").transform;
            AssertNear(new Vector3(0.2f, 0f, 0f), actor.position);

            Assert.True(ScenarioData.TrySkip());
            AssertNear(new Vector3(4f, 0f, 0f), actor.position);
            UnityHost.Frame();
            Assert.Equal(1, finished);
            Assert.False(ScenarioData.TrySkip());
        }

        [Fact]
        public void SkipLeavesAStepThatIsNotSkippable()
        {
            UnityHost.Reset();
            LoadScene(() =>
            {
                new GameObject("Actor");
                new GameObject("Target").transform.position = new Vector3(4f, 0f, 0f);
            });

            var move = Step<SimpleTranspositionEvent>("Actor", 0f, 10f);
            UnityHost.Set(move, "_posTo", new WeakGameObject { Name = "Target" });
            UnityHost.Set(move, "_skipable", false);
            var scenario = Scenario(move);
            scenario.Execute(null, false);
            UnityHost.Frame(0.5f);

            Assert.False(ScenarioData.TrySkip());
            UnityHost.Frame(0.5f);
            AssertNear(new Vector3(0.4f, 0f, 0f), GameObject.Find("Actor").transform.position);
            Assert.True(scenario.InProgress);
        }
    }
}
