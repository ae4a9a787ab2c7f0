// Stand-in for the Unity engine (UnityEngine): the host driver (not Unity API) with the object registry,
// the message system and the frame loop that Unity's player runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class UnityHost
	{
		public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");

		static string _playerPrefsPath;

		public static string PlayerPrefsPath
		{
			get { return _playerPrefsPath; }
			set { _playerPrefsPath = value; PlayerPrefs.Load(); }
		}

		internal const BindingFlags InstanceFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static readonly List<Object> AllObjects = new List<Object>();
		internal static readonly List<GameObject> GameObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
		static readonly List<Object> _destroyQueue = new List<Object>();
		static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();

		internal static bool InFrame;
		internal static SceneData Building;
		internal static SceneData SceneForNewObjects { get { return Building ?? SceneManager.Active; } }

		// ---- host API ----

		public static void Reset()
		{
			foreach (var go in GameObjects.Where(go => !go._destroyed && (object)go.transform._parent == null).ToArray())
				DestroyNow(go);
			foreach (var o in AllObjects) o._destroyed = true;
			AllObjects.Clear();
			GameObjects.Clear();
			Behaviours.Clear();
			Coroutines.Clear();
			_destroyQueue.Clear();
			SceneManager.Reset();
			Time.Reset();
			Input.Reset();
			MouseAndTriggers.Reset();
			Resources.Reset();
			Analytics.Analytics.Events.Clear();
			Analytics.Analytics.enabled = true;
			InFrame = false;
			Building = null;
			QuitRequested = false;
		}

		public static void RegisterScene(string name, Action build) { SceneManager.Register(name, build); }

		public static GameObject CreatePrefab(string name)
		{
			var prefab = new GameObject(name);
			prefab._isAsset = true;
			return prefab;
		}

		public static void Frame(float deltaTime = 1f / 60f)
		{
			InFrame = true;
			try
			{
				Time.Advance(deltaTime);
				Input.BeginFrame();
				SceneManager.RunAsyncLoads();
				MouseAndTriggers.SendMouseMessages();
				MouseAndTriggers.SendTriggerMessages();
				// No FixedUpdate, physics or rendering step runs in this loop; Unity's player
				// calls FixedUpdate on its fixed timestep besides Update and LateUpdate.
				CallStarts();
				foreach (var mb in Behaviours.ToArray())
					if (mb._started && mb.isActiveAndEnabled && !mb._destroyed) Send(mb, "Update");
				foreach (var coroutine in Coroutines.ToArray()) coroutine.Resume();
				foreach (var mb in Behaviours.ToArray())
					if (mb._started && mb.isActiveAndEnabled && !mb._destroyed) Send(mb, "LateUpdate");
				ProcessDestroyQueue();
				SceneManager.RunPendingLoad();
				Input.EndFrame();
				AllObjects.RemoveAll(o => o._destroyed);
				GameObjects.RemoveAll(o => o._destroyed);
				Behaviours.RemoveAll(o => o._destroyed);
			}
			finally
			{
				InFrame = false;
			}
		}

		public static void Frames(int count, float deltaTime = 1f / 60f)
		{
			for (int i = 0; i < count; i++) Frame(deltaTime);
		}

		public static void Seconds(float seconds, float deltaTime = 1f / 60f)
		{
			Frames(Math.Max(1, (int)Math.Ceiling(seconds / deltaTime - 1e-4)), deltaTime);
		}

		public static void SetMouse(Vector3 screenPosition) { Input.mousePosition = screenPosition; }
		public static void MouseDown(int button) { Input.Press(Input.MouseKey(button)); }
		public static void MouseUp(int button) { Input.Release(Input.MouseKey(button)); }
		public static void KeyDown(KeyCode key) { Input.Press(key); }
		public static void KeyUp(KeyCode key) { Input.Release(key); }
		public static void Scroll(float amount) { Input.PendingScroll += amount; }

		public static Vector3 WorldToScreen(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

		public static void Click(Vector2 world, int button = 0)
		{
			SetMouse(WorldToScreen(new Vector3(world.x, world.y, 0f)));
			MouseDown(button);
			Frame();
			MouseUp(button);
			Frame();
		}

		public static bool QuitRequested { get; private set; }

		// The player closing the game (or Application.Quit): OnApplicationQuit to every script.
		public static void Quit()
		{
			if (QuitRequested) return;
			QuitRequested = true;
			foreach (var mb in Behaviours.ToArray())
				if (!mb._destroyed && !mb._gameObject._isAsset) Send(mb, "OnApplicationQuit");
		}

		public static void Set(object target, string field, object value) { FindField(target.GetType(), field).SetValue(target, value); }

		public static T Get<T>(object target, string field) { return (T)FindField(target.GetType(), field).GetValue(target); }

		static FieldInfo FindField(Type type, string name)
		{
			for (var t = type; t != null; t = t.BaseType)
			{
				var field = t.GetField(name, InstanceFlags | BindingFlags.DeclaredOnly);
				if (field != null) return field;
			}
			throw new MissingFieldException(type.FullName, name);
		}

		// ---- registry ----

		internal static IEnumerable<Object> LiveObjects(Type type, bool includeInactiveAndAssets)
		{
			foreach (var o in AllObjects.ToArray())
			{
				if (o._destroyed || !type.IsInstanceOfType(o)) continue;
				if (!includeInactiveAndAssets)
				{
					var go = o as GameObject ?? (o as Component)?._gameObject;
					if ((object)go != null && (go._isAsset || !go.activeInHierarchy)) continue;
				}
				yield return o;
			}
		}

		// ---- messages ----

		static MethodInfo FindMessage(Type type, string name)
		{
			if (_messages.TryGetValue((type, name), out var found)) return found;
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
			{
				found = t.GetMethods(InstanceFlags | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
					.OrderByDescending(m => m.GetParameters().Length).FirstOrDefault();
				if (found != null) break;
			}
			_messages[(type, name)] = found;
			return found;
		}

		// Calls a message on one script; a returned IEnumerator runs as a coroutine. Exceptions are logged, as Unity does.
		internal static bool Send(Object target, string name, object arg = null)
		{
			var method = FindMessage(target.GetType(), name);
			if (method == null) return false;
			try
			{
				var result = method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { arg });
				if (result is IEnumerator routine && target is MonoBehaviour mb && !mb._destroyed) mb.StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		internal static void SendToObject(GameObject go, string name, object arg = null)
		{
			foreach (var mb in go._components.OfType<MonoBehaviour>().ToArray())
				if (!mb._destroyed) Send(mb, name, arg);
		}

		internal static void ComponentAdded(Component component)
		{
			if (component is MonoBehaviour mb)
			{
				Behaviours.Add(mb);
				Refresh(mb);
			}
		}

		internal static void UpdateEnabledState(Behaviour behaviour)
		{
			if (behaviour is MonoBehaviour mb) Refresh(mb);
		}

		internal static void RefreshTree(GameObject go)
		{
			RefreshObject(go);
			foreach (var child in go.transform._children.ToArray()) RefreshTree(child._gameObject);
		}

		static void RefreshObject(GameObject go)
		{
			foreach (var mb in go._components.OfType<MonoBehaviour>().ToArray()) Refresh(mb);
		}

		// Brings a script's Awake/OnEnable/OnDisable state in line with its object's active state.
		static void Refresh(MonoBehaviour mb)
		{
			var go = mb._gameObject;
			if (Building != null || go._isAsset || mb._destroyed || go._destroyed) return;
			if (go.activeInHierarchy && !mb._awoken)
			{
				mb._awoken = true;
				Send(mb, "Awake");
			}
			if (mb._destroyed) return;
			bool active = go.activeInHierarchy;
			if (active && mb._enabled && !mb._onEnableCalled)
			{
				mb._onEnableCalled = true;
				Send(mb, "OnEnable");
			}
			else if (!(active && mb._enabled) && mb._onEnableCalled)
			{
				mb._onEnableCalled = false;
				Send(mb, "OnDisable");
			}
			if (!go.activeInHierarchy) mb.StopAllCoroutines();
		}

		// Awake/OnEnable of everything made while a scene was built, in creation order.
		internal static void AwakeAll()
		{
			foreach (var go in GameObjects.ToArray())
				if (!go._destroyed) RefreshObject(go);
		}

		static void CallStarts()
		{
			foreach (var mb in Behaviours.ToArray())
			{
				if (mb._started || !mb._awoken || mb._destroyed || !mb.isActiveAndEnabled) continue;
				mb._started = true;
				Send(mb, "Start");
			}
		}

		// ---- destruction ----

		internal static void QueueDestroy(Object o) { _destroyQueue.Add(o); }

		static void ProcessDestroyQueue()
		{
			var due = _destroyQueue.ToArray();
			_destroyQueue.Clear();
			foreach (var o in due) DestroyNow(o);
		}

		internal static void DestroyNow(Object o)
		{
			if (o._destroyed) return;
			if (o is GameObject go)
			{
				var parent = go.transform._parent;
				DestroyTree(go);
				if ((object)parent != null) parent._children.Remove(go.transform);
			}
			else if (o is Transform)
				Debug.LogError("Destroying the transform component is not permitted.");
			else if (o is Component component)
			{
				DestroyComponent(component);
				component._gameObject._components.Remove(component);
			}
			else
				o._destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (var component in go._components.ToArray()) DisableForDestroy(component);
			foreach (var child in go.transform._children.ToArray()) DestroyTree(child._gameObject);
			foreach (var component in go._components.ToArray()) DestroyComponent(component);
			go._destroyed = true;
		}

		static void DisableForDestroy(Component component)
		{
			if (!(component is MonoBehaviour mb) || mb._destroyed) return;
			mb.StopAllCoroutines();
			if (mb._onEnableCalled)
			{
				mb._onEnableCalled = false;
				Send(mb, "OnDisable");
			}
		}

		static void DestroyComponent(Component component)
		{
			if (component._destroyed) return;
			DisableForDestroy(component);
			if (component is MonoBehaviour mb && mb._awoken) Send(mb, "OnDestroy");
			component._destroyed = true;
		}
	}
}
