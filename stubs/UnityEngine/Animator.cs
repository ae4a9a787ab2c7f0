// Stand-in for the Unity engine (UnityEngine): Animator and its controller, a plain holder of parameters and the current state (no playback).
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public enum AnimatorControllerParameterType { Trigger = 9 }

	public class AnimatorControllerParameter
	{
		public string name;
		public AnimatorControllerParameterType type;
		public int nameHash => Animator.StringToHash(name);
	}

	/// <summary>The controller asset. The stand-in's controller lists its parameters (what the controller asset declares).</summary>
	public class RuntimeAnimatorController : Object
	{
		public AnimatorControllerParameter[] parameters = new AnimatorControllerParameter[0];
	}

	public struct AnimatorStateInfo
	{
		internal int _fullPathHash;
		internal int _shortNameHash;

		public int fullPathHash => _fullPathHash;

		/// <summary>True when the name, alone or with its layer ("Base Layer.Name"), is the state's.</summary>
		public bool IsName(string name)
		{
			int hash = Animator.StringToHash(name);
			return hash == _fullPathHash || hash == _shortNameHash || Animator.StringToHash(Animator.BaseLayer + name) == _fullPathHash;
		}
	}

	public class Animator : Behaviour
	{
		internal const string BaseLayer = "Base Layer.";
		private static readonly Dictionary<int, string> _names = new Dictionary<int, string>();

		private readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();
		private AnimatorStateInfo _state;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;

		/// <summary>The parameters of the controller; none without one.</summary>
		public AnimatorControllerParameter[] parameters =>
			runtimeAnimatorController != null ? runtimeAnimatorController.parameters : new AnimatorControllerParameter[0];
		public int parameterCount => parameters.Length;

		/// <summary>CRC-32 of the name's UTF-8 bytes, as Unity hashes names.</summary>
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in Encoding.UTF8.GetBytes(name)) {
				crc ^= b;
				for (int i = 0; i < 8; i++) crc = (crc >> 1) ^ (0xEDB88320 & (0 - (crc & 1)));
			}
			int hash = (int)~crc;
			_names[hash] = name;
			return hash;
		}

		public bool GetBool(string name) => GetBool(StringToHash(name));
		public bool GetBool(int id) => _bools.TryGetValue(id, out bool value) && value;
		public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
		public void SetBool(int id, bool value) { _bools[id] = value; }

		/// <summary>A trigger is a bool that stays set until reset (nothing consumes it here).</summary>
		public void SetTrigger(string name) => SetBool(name, true);
		public void SetTrigger(int id) => SetBool(id, true);
		public void ResetTrigger(string name) => SetBool(name, false);
		public void ResetTrigger(int id) => SetBool(id, false);

		/// <summary>Makes the named state (of the base layer) the current one.</summary>
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			if (stateName.StartsWith(BaseLayer)) stateName = stateName.Substring(BaseLayer.Length);
			_state._shortNameHash = StringToHash(stateName);
			_state._fullPathHash = StringToHash(BaseLayer + stateName);
		}

		/// <summary>Makes the state of that hash (short or full path) the current one.</summary>
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			if (_names.TryGetValue(stateNameHash, out string name)) {
				Play(name, layer, normalizedTime);
			} else {
				_state._shortNameHash = stateNameHash;
				_state._fullPathHash = stateNameHash;
			}
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => _state;
	}
}
