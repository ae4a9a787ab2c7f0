using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

using JetBrains.Annotations;

namespace LostInBardo {
	/// <summary>
	/// Sends game events to the analytics service; nothing is sent while analytics is disabled.
	/// </summary>
	public class AnalyticsSender : MonoBehaviour {
		private const string LocationEventName = "location";
		private const string LocationSceneKey = "scene";
		private const string LocationTimeKey = "time";

		private static AnalyticsSender _instance;

		public static AnalyticsSender Instance { get { return _instance; } }

		public void SendEvent(string name, Dictionary<string, object> parameters) {
			if(Analytics.enabled) { Analytics.CustomEvent(name, parameters); }
		}

		/// <summary>
		/// Reports the seconds spent in a scene.
		/// </summary>
		public void SendLocationEvent(string sceneName, float time) {
			SendEvent(LocationEventName, new Dictionary<string, object> { { LocationSceneKey, sceneName }, { LocationTimeKey, time } });
		}

		[UsedImplicitly]
		void Awake() {
			_instance = this;
		}
	}
}
