/*
 * Keeps named play-time counters: one for each configured timer name and one for each scene in the
 * build settings. Update adds unscaled frame time to every active counter unless Idle is set.
 * Awake sets a single static instance that callers use to start counters and read their seconds.
 * Activating a scene counter stops all other scene counters and restarts that one from zero. Only
 * non-scene counters are saved, and loading first returns every counter to its start state.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

using JetBrains.Annotations;

namespace LostInBardo {
	internal class AnalyticsHelper : Saveable {
		[SerializeField]
		private AnalyticsSettings _settings;

		private static AnalyticsHelper _instance;

		private const string LocationTimerPrefix = "location.";

		private List<Timer> _timers;

		public static AnalyticsHelper Instance { get { return _instance; } }

		public AnalyticsSettings Settings { get { return _settings; } }

		public bool Idle { get; set; }

		public void ActivateTimer(string name) {
			var timer = FindTimer(name);

			if(timer != null) { timer.Active = true; } else { Debug.LogError("[AnalyticsHelper] Unknow timer '" + name + "' requested to activate"); }
		}

		public float GetTimerValue(string name) {
			var timer = FindTimer(name);

			if(timer != null) { return timer.Time; }

			Debug.LogError("[AnalyticsHelper] Unknow timer '" + name + "' requested for value");

			return 0;
		}

		void ResetTimer(string name) {
			var timer = FindTimer(name);

			if(timer != null) { timer.Time = 0; } else { Debug.LogError("[AnalyticsHelper] Unknow timer '" + name + "' requested to reset"); }
		}

		/// <summary>
		/// Every scene timer is stopped first, so only the requested one counts after the call; it
		/// is then zeroed, so entering the same scene again restarts its count.
		/// </summary>
		public void ActivateLocationTimer(string name) {
			var locationTimerName = GetLocationTimerName(name);

			_timers.ForEach(x => { if(x.LocationTimer) { x.Active = false; } });

			ActivateTimer(locationTimerName);

			ResetTimer(locationTimerName);
		}

		public float GetLocationTimerValue(string name) { return GetTimerValue(GetLocationTimerName(name)); }

		/// <summary>
		/// Writes two keys for each non-scene timer, such as "Total.Active" and "Total.Time". Scene
		/// timers are skipped, so they count from zero again after a load.
		/// </summary>
		public override SaveValues OnSave() {
			var values = new SaveValues("AnalyticsHeper");

			foreach(var timer in _timers) {
				if(timer.LocationTimer) { continue; }

				values.AddBool(timer.Name + ".Active", timer.Active);

				values.AddFloat(timer.Name + ".Time", timer.Time);
			}

			return values;
		}

		public override void OnLoad(SaveValues values) {
			foreach(var timer in _timers) {
				// Timers fall back to their start defaults first; only the keys present in the save
				// overwrite them.
				timer.Active = _settings.IsTimerActiveOnStart(timer.Name);

				timer.Time = 0;

				if(timer.LocationTimer) { continue; }

				bool active;
				if(values.Bools.TryGetValue(timer.Name + ".Active", out active)) { timer.Active = active; }

				values.Floats.TryGetValue(timer.Name + ".Time", out timer.Time);
			}
		}

		/// <summary>
		/// Names are compared ignoring case, so "total" finds "Total"; with duplicate names the
		/// first one in the list wins.
		/// </summary>
		Timer FindTimer(string name) { return _timers.Find(x => x.Name.Equals(name, System.StringComparison.OrdinalIgnoreCase)); }

		IEnumerable<string> GatherLocations() {
			for(var i = 0; i < SceneManager.sceneCountInBuildSettings; i++) {
				var scene = Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(i));

				yield return scene;
			}
		}

		/// <summary>
		/// Directory and extension are stripped, so "Assets/Scenes/Kitchen.unity" and "Kitchen"
		/// both give "location.Kitchen".
		/// </summary>
		static string GetLocationTimerName(string locationName) { return LocationTimerPrefix + Path.GetFileNameWithoutExtension(locationName); }

		[UsedImplicitly]
		void Awake() {
			_instance = this;

			// Configured names take their start state from the settings; scene timers are appended
			// after them and start inactive.
			_timers = _settings.Timers.Select(x => new Timer { Name = x, Active = _settings.IsTimerActiveOnStart(x) }).ToList();

			_timers.AddRange(GatherLocations().Select(x => new Timer { Name = GetLocationTimerName(x), LocationTimer = true }));
		}

		[UsedImplicitly]
		void Update() {
			if(Idle) { return; }

			// Unscaled time keeps timers advancing even when Time.timeScale is zero.
			var time = Time.unscaledDeltaTime;

			for(int i = 0, count = _timers.Count; i < count; i++) {
				var timer = _timers[i];

				if(timer.Active) { timer.Time += time; }
			}
		}

		private class Timer {
			public bool Active, LocationTimer;
			public string Name;
			public float Time;
		}
	}
}
