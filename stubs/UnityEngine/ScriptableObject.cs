// Stand-in for the Unity engine (UnityEngine): ScriptableObject, a data asset.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		public static ScriptableObject CreateInstance(Type type)
		{
			var instance = (ScriptableObject)Activator.CreateInstance(type, true);
			instance.name = "";
			instance.Created();
			return instance;
		}

		internal void Created()
		{
			UnityHost.Send(this, "Awake");
			UnityHost.Send(this, "OnEnable");
		}
	}
}
