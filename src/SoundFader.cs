/*
 * Multiplies each audio sample passing through this object by a level from 0 to 1; at 0.5, a
 * sample of 0.8 becomes 0.4. The component stays disabled whenever the level is exactly 1.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace LostInBardo {
	public class SoundFader : MonoBehaviour, IFadeable {
		private float _fade = 1.0F;

		public float Fade {
			set
			{
				_fade = Mathf.Clamp01(value);

				enabled = _fade != 1.0F;
			}
		}

		public void OnFadeOutComplete() {}

		[UsedImplicitly]
		private void OnEnable() { if(_fade == 1.0F) { enabled = false; } }

		[UsedImplicitly]
		private void OnAudioFilterRead(float[] data, int channels) {
			for(var i = 0; i < data.Length; i++) { data[i] *= _fade; }
		}
	}
}
