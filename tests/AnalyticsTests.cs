/*
 * Tests that game events reach the analytics event list. They check three cases: leaving a scene
 * sends its location time, idle time stops the timers until the mouse moves, and an AnalyticsEvent
 * scenario step sends its typed parameters, but only while Analytics.enabled is true. The game's
 * AnalyticsHelper and the nested Param type are internal or private, so two reflection helpers
 * read timers and build parameters. Each test starts from TestGame.Start and drives time only
 * through UnityHost frames.
 */
using System;
using System.Collections;
using System.Linq;
using LostInBardo;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

namespace GameTests
{
    /// <summary>
    /// Game events to the analytics service (issue 12), through AnalyticsSender.
    /// </summary>
    public class AnalyticsTests
    {
        /// <summary>
        /// A timer's value from the game's AnalyticsHelper, which is internal to the game.
        /// </summary>
        internal static float Timer(string method, string name)
        {
            // The method name picks the timer kind, such as GetLocationTimerValue for a scene's
            // timer or GetTimerValue for a named one; the float comes back boxed from Invoke and
            // is unboxed by the cast.
            var type = typeof(AnalyticsSender).Assembly.GetType("LostInBardo.AnalyticsHelper");
            var helper = type.GetProperty("Instance").GetValue(null);
            return (float)type.GetMethod(method).Invoke(helper, new object[] { name });
        }

        /// <summary>
        /// One of AnalyticsEvent's parameters, made as a scene file holds it (the type is private).
        /// </summary>
        private static object Param(string name, string type, string stringValue, int intValue = 0)
        {
            // The nested type is looked up as non-public, and each field is set by name, so a
            // renamed field makes GetField return null and SetValue throw.
            var paramType = typeof(AnalyticsEvent).GetNestedType("Param", System.Reflection.BindingFlags.NonPublic);
            var param = Activator.CreateInstance(paramType);
            paramType.GetField("Name").SetValue(param, name);
            // The enum member is parsed from its name, so "String", "Integer" and "Timer" must
            // match the game's enum exactly, or Enum.Parse throws.
            paramType.GetField("Type").SetValue(param, Enum.Parse(paramType.GetField("Type").FieldType, type));
            paramType.GetField("StringValue").SetValue(param, stringValue);
            paramType.GetField("IntValue").SetValue(param, intValue);
            return param;
        }

        [Fact]
        public void LeavingASceneSendsTheSecondsItsLocationTimerCounted()
        {
            TestGame.Start();
            // At the default 1/60 s step this is ceil(2 × 60 − 0.0001) = 120 frames; the check
            // against 1.5 s leaves slack for the frames before the timer began.
            UnityHost.Seconds(2f);
            var seconds = Timer("GetLocationTimerValue", Scenes.MainScene);
            Assert.True(seconds > 1.5f);

            SceneSwitcher.Instance.SwitchLevel(Scenes.Kitchen);

            // Assert.Single also proves that one switch sends exactly one location event;
            // comparing with the value read just before needs that no frame runs between the read
            // and the switch.
            var sent = Assert.Single(Analytics.Events, e => e.Name == "location");
            Assert.Equal(Scenes.MainScene, sent.Data["scene"]);
            Assert.Equal(seconds, sent.Data["time"]);
        }

        [Fact]
        public void IdleTimePastTheSettingStopsTheTimers()
        {
            TestGame.Start();
            // Nothing moves the mouse: after the 300 s of AnalyticsSettings.IdleTime the player is idle.
            UnityHost.Seconds(310f, 0.5f);
            var total = Timer("GetTimerValue", AnalyticsSettings.TotalTimerName);
            // The range expects the total to stop near the 300 s idle limit rather than reach 310
            // s.
            Assert.InRange(total, 295f, 301f);
            UnityHost.Seconds(10f, 0.5f);
            // Ten more idle seconds leave the value unchanged, which shows the timers are stopped,
            // not just slowed.
            Assert.Equal(total, Timer("GetTimerValue", AnalyticsSettings.TotalTimerName));

            // A new mouse position is the only input here, and it is what lets the total grow
            // again over the next four frames.
            UnityHost.SetMouse(new Vector3(10f, 10f, 0f));
            UnityHost.Seconds(2f, 0.5f);
            Assert.True(Timer("GetTimerValue", AnalyticsSettings.TotalTimerName) > total);
        }

        [Fact]
        public void AnAnalyticsEventStepSendsItsParametersAndATimersValue()
        {
            TestGame.Start();
            // ActivateAnalyticsTimer is internal to the game: made by type name, as an asset names it.
            var startTimer = (EventAction)ScriptableObject.CreateInstance(typeof(AnalyticsEvent).Assembly.GetType("LostInBardo.ActivateAnalyticsTimer"));
            UnityHost.Set(startTimer, "_timerName", "Kitchen");
            var send = ScenarioTests.Step<AnalyticsEvent>(null, 1f);
            UnityHost.Set(send, "_eventName", "soup_cooked");
            // The list's element type is private, so it is handled as a non-generic IList and
            // filled with the reflection-built Param objects.
            var parameters = (IList)UnityHost.Get<object>(send, "_params");
            parameters.Add(Param("recipe", "String", "Stew"));
            // An Integer parameter takes its value from IntValue and leaves StringValue null; the
            // check below compares it with the boxed int 3.
            parameters.Add(Param("portions", "Integer", null, 3));
            parameters.Add(Param("kitchen_time", "Timer", "Kitchen"));
            var scenario = ScenarioTests.Scenario(startTimer, send);

            scenario.Execute(null, false);
            // Frames run until the scenario reports it has finished, which covers the step's
            // one-second wait.
            while (scenario.InProgress)
            {
                UnityHost.Frame();
            }

            var sent = Assert.Single(Analytics.Events, e => e.Name == "soup_cooked");
            Assert.Equal("Stew", sent.Data["recipe"]);
            Assert.Equal(3, sent.Data["portions"]);
            // No frame runs after the loop, so the timer read now can equal the value that was
            // sent; the range checks that value is about one second.
            Assert.Equal(Timer("GetTimerValue", "Kitchen"), sent.Data["kitchen_time"]);
            Assert.InRange((float)sent.Data["kitchen_time"], 0.95f, 1.05f);

            // With analytics off nothing is sent.
            Analytics.enabled = false;
            // Both the rerun scenario and the direct SendLocationEvent call must leave the single
            // event from before as the only one in the list.
            scenario.Execute(null, false);
            UnityHost.Seconds(1.5f);
            AnalyticsSender.Instance.SendLocationEvent(Scenes.Kitchen, 1f);
            Assert.Single(Analytics.Events);
        }
    }
}
