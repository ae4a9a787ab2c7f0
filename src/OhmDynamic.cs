/*
 * Shapes a sound by the player's 2D position and links a music source to a spirit source's volume.
 * The sound's volume is 20 over the distance and its pan is the horizontal offset over 20. For
 * example, a sound ten units to the player's right gives volume 2 and pan 0.5. With the spirit at
 * exactly 1, music volume and reverb follow the distance; at exactly 0 they ease back and the
 * sound stops.
 */
using UnityEngine;

namespace LostInBardo {
	public class OhmDynamic : MonoBehaviour {
		public AudioSource spirit;

		public AudioSource music;

		private AudioSource sound;

		private float _dist;

		private float volIntensity = 20;

		private float panIntensity = 20;

		private float _fade, _pan;

		private AudioReverbFilter filter;

		public float Fade {
			set { _fade = Mathf.Clamp01(value); }
		}

		void Start() {
			sound = GetComponent<AudioSource>();

			filter = music.GetComponent<AudioReverbFilter>();
		}

		void SpiritDetect() {
			if(spirit.volume == 1) {
				music.volume = ((_dist / volIntensity) * 1.5f);

				filter.room = _dist * -120;

				if(!sound.isPlaying) { sound.Play(); }
			} else if(spirit.volume == 0) {
				float t = 0;

				t += Time.deltaTime * 5;

				music.volume = Mathf.Lerp(music.volume, 1, t);

				filter.room = Mathf.Lerp(filter.room, -10000, t);

				if(sound.isPlaying) { sound.Stop(); }
			}
		}

		void ChangeVol() {
			if(PlayerController.Instance != null) { _dist = Vector2.Distance(PlayerController.Instance.transform.position, sound.transform.position); }

			sound.volume = volIntensity / _dist;
		}

		void ChangePan() {
			if(PlayerController.Instance != null) { _pan = sound.transform.position.x - PlayerController.Instance.transform.position.x; }

			sound.panStereo = _pan / panIntensity;
		}

		void Update() {
			// This runs before ChangeVol, so it reads the distance measured on the previous frame.
			SpiritDetect();

			ChangeVol();

			ChangePan();
		}
	}
}
