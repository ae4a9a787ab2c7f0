// Stand-in for the Unity engine (UnityEngine, UnityEngine.Audio): audio sources, clips, filters and mixers as plain holders of what scripts set (no sound).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AudioRolloffMode { Linear = 1 }

	public class AudioClip : Object
	{
#pragma warning disable CS0649 // set as asset data (UnityHost.Set)
		[SerializeField] private float _length;
#pragma warning restore CS0649

		/// <summary>Seconds; 0 for a blank placeholder.</summary>
		public float length => _length;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public float panStereo { get; set; }
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool ignoreListenerVolume { get; set; }
		public AudioRolloffMode rolloffMode { get; set; }

		/// <summary>True from Play until Stop (the clip never ends by itself here).</summary>
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class AudioLowPassFilter : Behaviour
	{
		public float cutoffFrequency { get; set; } = 5000f;
	}

	public class AudioReverbFilter : Behaviour
	{
		public float dryLevel { get; set; }
		public float room { get; set; }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		private readonly Dictionary<string, float> _values = new Dictionary<string, float>();

		/// <summary>Sets an exposed parameter; always true here.</summary>
		public bool SetFloat(string name, float value) { _values[name] = value; return true; }
		public bool GetFloat(string name, out float value) => _values.TryGetValue(name, out value);
	}

	public class AudioMixerSnapshot : Object
	{
		/// <summary>No mixing here: does nothing.</summary>
		public void TransitionTo(float timeToReach) { }
	}
}
