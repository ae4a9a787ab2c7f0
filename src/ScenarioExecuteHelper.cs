/*
 * Extension that runs a scenario when there is one and otherwise calls the finish callback
 * directly, so callers can chain continuations without null checks.
 */
namespace LostInBardo
{
    using System;

    using UnityEngine;

    public static class ScenarioExecuteHelper
    {
        public static void ExecuteNullableScenario(this ScenarioData scenario, Action onFinish = null)
        {
            if (scenario != null)
            {
                scenario.Execute(onFinish);
            }
            else
            {
                if (onFinish != null)
                {
                    onFinish();
                }
            }
        }
    }
}
