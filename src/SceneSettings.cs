/*
 * Holds per-scene settings set in the inspector: the fade-out time, a default spawn transform, and
 * spawn transforms keyed by the scene they are entered from. It also holds the setup and start
 * scenario data, all exposed through properties.
 */
namespace LostInBardo
{
	using System.Collections.Generic;
	using UnityEngine;

	public class SceneSettings : MonoBehaviour
	{
		[System.Serializable]
		public class SpawnPoint
		{
			public string FromScene;
			public Transform SpawnPosition;
		}

		[Header("Время выхода из фейда (<0 - никогда)")]
		[SerializeField]
		private float _fadeOutTime = 0.4f;

		[Space]

		[Header("Настройки спавн-поинтов")]
		[SerializeField]
		private Transform _defaultSpawnPoint = null;
		[SerializeField]
		private List<SpawnPoint> _spawnPoints = new List<SpawnPoint>();

		[SerializeField]
		private ScenarioData _setupScenario = null;
		[SerializeField]
		private ScenarioData _startScenario = null;

		private const string NoFadeKey = "noFade";

		public float FadeOutTime
		{
			get { return _fadeOutTime; }
			set { _fadeOutTime = value; }
		}

		public Transform DefaultSpawnPoint
		{
			get { return _defaultSpawnPoint; }
			set { _defaultSpawnPoint = value; }
		}

		/// <summary>
		/// Returns the live list, so a caller that adds or removes entries changes this component's
		/// own data.
		/// </summary>
		public List<SpawnPoint> SpawnPoints
		{
			get { return _spawnPoints; }
		}

		public ScenarioData SetupScenario
		{
			get { return _setupScenario; }
		}

		public ScenarioData StartScenario
		{
			get { return _startScenario; }
		}
	}
}
