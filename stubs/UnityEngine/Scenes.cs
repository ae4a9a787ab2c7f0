// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes registered and built by the host.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Only isDone is kept here, and it is set once the load has run; Unity's AsyncOperation also
	/// reports progress, priority, allowSceneActivation and a completed event.
	/// </summary>
	public sealed class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}
}

namespace UnityEngine.SceneManagement
{
	internal sealed class SceneData
	{
		public string Name;
		public int BuildIndex = -1;
		public Action Build;
	}

	public struct Scene
	{
		readonly SceneData _data;

		internal Scene(SceneData data) { _data = data; }

		public string name { get { return _data == null ? "" : _data.Name; } }

		public static bool operator ==(Scene a, Scene b) { return a._data == b._data; }
		public static bool operator !=(Scene a, Scene b) { return a._data != b._data; }
		public override bool Equals(object other) { return other is Scene scene && scene == this; }
		public override int GetHashCode() { return _data == null ? 0 : _data.GetHashCode(); }
	}

	/// <summary>
	/// Only Single exists here; Unity also has Additive.
	/// </summary>
	public enum LoadSceneMode { Single }

	public static class SceneManager
	{
		static readonly List<SceneData> _buildSettings = new List<SceneData>();
		static readonly List<KeyValuePair<SceneData, AsyncOperation>> _asyncLoads = new List<KeyValuePair<SceneData, AsyncOperation>>();
		static readonly List<int> _asyncRequestFrames = new List<int>();
		static SceneData _pendingLoad;
		static bool _loading;

		// The scene that holds objects made before any scene was loaded.
		internal static SceneData Active = new SceneData { Name = "Untitled" };
		internal static readonly SceneData DontDestroyScene = new SceneData { Name = "DontDestroyOnLoad" };

		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static int sceneCountInBuildSettings { get { return _buildSettings.Count; } }

		public static Scene GetActiveScene() { return new Scene(Active); }

		public static void LoadScene(int sceneBuildIndex) { RequestLoad(ByIndex(sceneBuildIndex)); }
		public static void LoadScene(string sceneName) { RequestLoad(ByName(sceneName)); }

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return RequestAsyncLoad(ByIndex(sceneBuildIndex)); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return RequestAsyncLoad(ByName(sceneName)); }

		internal static string NameByIndex(int index) { return _buildSettings[index].Name; }

		internal static void Register(string name, Action build)
		{
			_buildSettings.Add(new SceneData { Name = name, BuildIndex = _buildSettings.Count, Build = build });
		}

		internal static void Reset()
		{
			_buildSettings.Clear();
			_asyncLoads.Clear();
			_asyncRequestFrames.Clear();
			_pendingLoad = null;
			_loading = false;
			sceneLoaded = null;
			Active = new SceneData { Name = "Untitled" };
		}

		static SceneData ByIndex(int index)
		{
			if (index >= 0 && index < _buildSettings.Count) return _buildSettings[index];
			Debug.LogError("Scene with build index " + index + " couldn't be loaded because it is not in the build settings");
			return null;
		}

		static SceneData ByName(string name)
		{
			var scene = _buildSettings.FirstOrDefault(s => s.Name == name || SceneUtility.GetScenePathByBuildIndex(s.BuildIndex) == name);
			if (scene == null) Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
			return scene;
		}

		// Unity loads a scene at the end of the frame; the host's own call loads it at once.
		static void RequestLoad(SceneData scene)
		{
			if (scene == null) return;
			_pendingLoad = scene;
			if (!UnityHost.InFrame) RunPendingLoad();
		}

		static AsyncOperation RequestAsyncLoad(SceneData scene)
		{
			if (scene == null) return null;
			var operation = new AsyncOperation();
			_asyncLoads.Add(new KeyValuePair<SceneData, AsyncOperation>(scene, operation));
			_asyncRequestFrames.Add(Time.frameCount);
			return operation;
		}

		internal static void RunPendingLoad()
		{
			if (_loading) return;
			while (_pendingLoad != null)
			{
				var scene = _pendingLoad;
				_pendingLoad = null;
				Load(scene);
			}
		}

		// Async loads requested in an earlier frame finish at the start of this one.
		internal static void RunAsyncLoads()
		{
			for (int i = 0; i < _asyncLoads.Count; i++)
			{
				if (_asyncRequestFrames[i] >= Time.frameCount) continue;
				var load = _asyncLoads[i];
				_asyncLoads.RemoveAt(i);
				_asyncRequestFrames.RemoveAt(i);
				i--;
				Load(load.Key);
				load.Value.isDone = true;
			}
		}

		static void Load(SceneData template)
		{
			_loading = true;
			try
			{
				foreach (var go in UnityHost.GameObjects.ToArray())
					if (!go._destroyed && !go._isAsset && (object)go.transform._parent == null && go._scene != DontDestroyScene)
						UnityHost.DestroyNow(go);
				var scene = new SceneData { Name = template.Name, BuildIndex = template.BuildIndex, Build = template.Build };
				Active = scene;
				UnityHost.Building = scene;
				try
				{
					scene.Build?.Invoke();
				}
				finally
				{
					UnityHost.Building = null;
				}
				UnityHost.AwakeAll();
				foreach (var handler in sceneLoaded?.GetInvocationList() ?? new Delegate[0])
				{
					try { ((Action<Scene, LoadSceneMode>)handler)(new Scene(scene), LoadSceneMode.Single); }
					catch (Exception e) { Debug.LogException(e); }
				}
				foreach (var mb in UnityHost.Behaviours.ToArray())
					if (!mb._destroyed && !mb._gameObject._isAsset && mb._gameObject.activeInHierarchy)
						UnityHost.Send(mb, "OnLevelWasLoaded", scene.BuildIndex);
			}
			finally
			{
				_loading = false;
			}
		}
	}

	public static class SceneUtility
	{
		public static string GetScenePathByBuildIndex(int buildIndex)
		{
			// Every path is built as Assets/Scenes/<name>.unity, whereas Unity returns the path
			// each scene really has in the build settings.
			return buildIndex >= 0 && buildIndex < SceneManager.sceneCountInBuildSettings
				? "Assets/Scenes/" + SceneManager.NameByIndex(buildIndex) + ".unity" : "";
		}
	}
}
