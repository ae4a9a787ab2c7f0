// Stand-in for the Unity engine (UnityEngine.Analytics): the analytics service; events are recorded and printed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok }

	public static class Analytics
	{
		public static bool enabled = true;

		// Every event sent, in order, for the host and the tests to read.
		public static readonly List<(string Name, Dictionary<string, object> Data)> Events = new List<(string, Dictionary<string, object>)>();

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			var data = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData);
			Events.Add((customEventName, data));
			Console.WriteLine("Analytics: " + customEventName + " {" + string.Join(", ", data.Select(pair => pair.Key + "=" + pair.Value)) + "}");
			return AnalyticsResult.Ok;
		}
	}
}
