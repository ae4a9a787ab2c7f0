/*
 * Holds the analytics timer setup: an idle threshold and a list of timer names. The built-in
 * "Total" timer always comes first and is the only one active on start.
 */
using System.Linq;
using UnityEngine;

namespace LostInBardo {
	public class AnalyticsSettings : ScriptableObject {
		public float IdleTime { get { return _idleTime; } }
		public const string TotalTimerName = "Total";

		private static readonly string[] BuiltinTimers = { TotalTimerName };

		[Tooltip("Время неактивности игрока при котором перестают отсчитываться таймеры аналитики")]
		[SerializeField]
		private float _idleTime = 300.0F;

		[Tooltip("Список таймеров аналитики")]
		[SerializeField]
		private string[] _timers = new string[0];

		public System.Collections.Generic.IEnumerable<string> Timers {
			get {
				return BuiltinTimers.Concat(_timers);
			}
		}

		/// <summary>
		/// An exact, case-sensitive match against the built-in names only.
		/// </summary>
		public bool IsTimerActiveOnStart(string name) {
			return BuiltinTimers.Contains(name);
		}
	}
}
