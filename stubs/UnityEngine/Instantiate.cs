// Stand-in for the Unity engine (UnityEngine): Object.Instantiate, cloning a GameObject tree or an asset,
// with references inside the cloned tree pointing at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly MethodInfo _memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		// With a parent the clone keeps the original's local position, rotation and scale under it.
		internal static Object Clone(Object original, Vector3? position = null, Quaternion? rotation = null, Transform parent = null)
		{
			var map = new Dictionary<Object, Object>();
			var source = original as GameObject ?? (original as Component)?._gameObject;
			if ((object)source == null)
			{
				var asset = original.CloneObject();
				asset._name = original._name + "(Clone)";
				// Every field of the asset is copied here, serialized or not, whereas Unity copies
				// only the asset's serialized data.
				CopyFields(original, asset, typeof(Object), map);
				(asset as ScriptableObject)?.Created();
				return asset;
			}
			var root = CloneTree(source, map);
			root._name = source._name + "(Clone)";
			if ((object)parent != null)
			{
				root.transform._parent = parent;
				parent._children.Add(root.transform);
				root.MoveToScene(parent._gameObject._scene);
				root.SetAsset(parent._gameObject._isAsset);
			}
			if (position.HasValue) root.transform.position = position.Value;
			if (rotation.HasValue) root.transform.rotation = rotation.Value;
			// Engine components copy all their state; scripts only their serialized fields, the rest is as a new instance has it.
			foreach (var pair in map.Where(p => p.Value is Component && !(p.Value is Transform)).ToArray())
			{
				var clone = pair.Value;
				if (clone is Behaviour behaviour) behaviour._enabled = ((Behaviour)pair.Key)._enabled;
				if (clone.GetType().Assembly == typeof(Object).Assembly)
					CopyFields(pair.Key, clone, clone is MonoBehaviour ? typeof(MonoBehaviour) : clone is Behaviour ? typeof(Behaviour) : typeof(Component), map);
				else
					foreach (var field in JsonUtility.SerializedFields(clone.GetType())) field.SetValue(clone, CopyValue(field.GetValue(pair.Key), map, 0));
			}
			foreach (var clone in map.Values.OfType<MonoBehaviour>()) UnityHost.Behaviours.Add(clone);
			UnityHost.RefreshTree(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source._name);
			go.tag = source.tag;
			go.layer = source.layer;
			go._activeSelf = source._activeSelf;
			if (source.transform is RectTransform) go.AddComponent(typeof(RectTransform));
			var transform = go.transform;
			transform.localPosition = source.transform.localPosition;
			transform.localRotation = source.transform.localRotation;
			transform.localScale = source.transform.localScale;
			map[source] = go;
			map[source.transform] = transform;
			foreach (var component in source._components.Skip(1))
			{
				var clone = (Component)Activator.CreateInstance(component.GetType(), true);
				clone._gameObject = go;
				go._components.Add(clone);
				map[component] = clone;
			}
			foreach (var child in source.transform._children)
			{
				var childClone = CloneTree(child._gameObject, map).transform;
				childClone._parent = transform;
				transform._children.Add(childClone);
			}
			return go;
		}

		// Copies the fields declared below the given base type: references into the cloned tree go to the clones,
		// collections and serializable classes are copied, everything else is shared.
		static void CopyFields(object source, object target, Type stopAt, Dictionary<Object, Object> map)
		{
			for (var t = target.GetType(); t != null && t != stopAt && t != typeof(object); t = t.BaseType)
				foreach (var field in t.GetFields(UnityHost.InstanceFlags | BindingFlags.DeclaredOnly))
					if (!field.IsLiteral) field.SetValue(target, CopyValue(field.GetValue(source), map, 0));
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null || depth > 8) return value;
			if (value is Object o) return map.TryGetValue(o, out var clone) ? clone : o;
			var type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string || value is Delegate) return value;
			if (value is Array array)
			{
				var copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(copy.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(type);
				foreach (var item in (IList)value) copy.Add(CopyValue(item, map, depth + 1));
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Events.UnityEvent<>))
				return Activator.CreateInstance(type); // listeners added by scripts are not copied, as in Unity
			if (value is IDictionary || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(HashSet<>)))
				return Activator.CreateInstance(type, value);
			if (!type.IsValueType && type.IsDefined(typeof(SerializableAttribute), false) && !type.FullName.StartsWith("System."))
			{
				var copy = _memberwiseClone.Invoke(value, null);
				for (var t = type; t != null && t != typeof(object); t = t.BaseType)
					foreach (var field in t.GetFields(UnityHost.InstanceFlags | BindingFlags.DeclaredOnly))
						field.SetValue(copy, CopyValue(field.GetValue(copy), map, depth + 1));
				return copy;
			}
			return value;
		}
	}
}
