// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept in PlayerPrefs.json in the host's PlayerPrefs folder
// (written on every change, so saves survive a restart; in memory only while no folder is set).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
		}

		static Store _store = new Store();

		static string FilePath { get { return UnityHost.PlayerPrefsPath == null ? null : Path.Combine(UnityHost.PlayerPrefsPath, "PlayerPrefs.json"); } }

		internal static void Load()
		{
			var file = FilePath;
			_store = file != null && File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file)) : new Store();
		}

		public static void Save()
		{
			var file = FilePath;
			if (file == null) return;
			Directory.CreateDirectory(UnityHost.PlayerPrefsPath);
			File.WriteAllText(file, JsonSerializer.Serialize(_store, new JsonSerializerOptions { WriteIndented = true }));
		}

		public static float GetFloat(string key, float defaultValue = 0f) { return _store.Floats.TryGetValue(key, out var v) ? v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return _store.Strings.TryGetValue(key, out var v) ? v : defaultValue; }

		/// <summary>
		/// Unity keeps changes in memory and writes them only on Save or when the application
		/// quits, while here each Set writes the file at once.
		/// </summary>
		public static void SetFloat(string key, float value) { Remove(key); _store.Floats[key] = value; Save(); }
		public static void SetString(string key, string value) { Remove(key); _store.Strings[key] = value; Save(); }

		static void Remove(string key)
		{
			_store.Floats.Remove(key);
			_store.Strings.Remove(key);
		}
	}
}
