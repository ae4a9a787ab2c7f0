// Stand-in for the Unity engine (UnityEngine): Resources and TextAsset, read from the host's Resources folder.
// A text file is a TextAsset; a .json file naming a class is a ScriptableObject asset:
// {"class": "Namespace.Type", "data": {...serialized fields...}}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly string _text;

		public TextAsset(string text) { _text = text; }

		public string text { get { return _text; } }

		public override string ToString() { return _text; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

		internal static void Reset() { _loaded.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			var full = Path.Combine(UnityHost.ResourcesPath, path);
			var directory = Path.GetDirectoryName(full);
			if (!Directory.Exists(directory)) return null;
			return Directory.GetFiles(directory, Path.GetFileName(full) + ".*")
				.Where(f => IsAssetFile(f) && Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full)).OrderBy(f => f, StringComparer.Ordinal)
				.Select(LoadFile).FirstOrDefault(systemTypeInstance.IsInstanceOfType);
		}

		public static Object[] LoadAll(string path)
		{
			var folder = Path.Combine(UnityHost.ResourcesPath, path);
			if (!Directory.Exists(folder))
			{
				var single = Load(path);
				return single == null ? new Object[0] : new[] { single };
			}
			return Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Where(IsAssetFile).OrderBy(f => f, StringComparer.Ordinal)
				.Select(LoadFile).ToArray();
		}

		public static T[] FindObjectsOfTypeAll<T>() where T : Object { return FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray(); }

		public static Object[] FindObjectsOfTypeAll(Type type) { return UnityHost.LiveObjects(type, true).ToArray(); }

		static bool IsAssetFile(string file) { return !file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase); }

		// The same file gives the same object until it is destroyed, as in Unity.
		static Object LoadFile(string file)
		{
			if (_loaded.TryGetValue(file, out var asset) && asset) return asset;
			var name = Path.GetFileNameWithoutExtension(file);
			var text = File.ReadAllText(file);
			asset = null;
			if (Path.GetExtension(file).Equals(".json", StringComparison.OrdinalIgnoreCase))
				using (var document = JsonDocument.Parse(text))
					if (document.RootElement.ValueKind == JsonValueKind.Object && document.RootElement.TryGetProperty("class", out _))
						asset = ReadAsset(document.RootElement, name);
			if (asset == null) asset = new TextAsset(text) { name = name };
			_loaded[file] = asset;
			return asset;
		}

		// {"class": "...", "data": {...}}: a ScriptableObject of that class with those fields.
		static ScriptableObject ReadAsset(JsonElement json, string name)
		{
			var className = json.GetProperty("class").GetString();
			var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).FirstOrDefault(t => t != null);
			if (type == null) throw new InvalidDataException("Resources: no class " + className);
			var asset = (ScriptableObject)Activator.CreateInstance(type, true);
			asset.name = name;
			if (json.TryGetProperty("data", out var data)) JsonUtility.FromJsonOverwrite(data.GetRawText(), asset);
			asset.Created();
			return asset;
		}

		// A reference to an engine object inside JSON: a name (a resource of that path, or else a blank
		// placeholder of the field's type with that name).
		internal static Object ReadReference(Type type, JsonElement json)
		{
			if (json.ValueKind != JsonValueKind.String) return null;
			var name = json.GetString();
			var resource = Load(name, type);
			if (resource != null || type.IsAbstract || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) return resource;
			var placeholder = (Object)Activator.CreateInstance(type, true);
			placeholder.name = name;
			return placeholder;
		}
	}
}
