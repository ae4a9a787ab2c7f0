// Stand-in for the Unity engine (UnityEngine.Events): UnityEvent<T0> and UnityAction<T0>, listeners called in the order added.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent<T0>
	{
		private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { _listeners.Add(call); }

		public void Invoke(T0 arg0)
		{
			foreach (var listener in _listeners.ToArray()) listener(arg0);
		}
	}
}
