/*
 * Switches the room into and out of a vibe mood. StartVibes loops this object's own clip and moves
 * the mixer to the second snapshot over FadeInTime. StopVibes lets the clip finish and returns the
 * mixer to the first snapshot over FadeOutTime. VolUp and VolDown each move levels by one step, so
 * callers repeat them every frame: ambient eases at deltaTime/2, while light, music, torch and
 * boiler use the fade times.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace LostInBardo {
	public class Vibe : MonoBehaviour {
		public float FadeInTime { get; set; }

		public float FadeOutTime { get; set; }

		[SerializeField]
		private AudioMixerSnapshot snapShot1, snapShot2;

		[SerializeField]
		private AudioMixer _mixer;

		public AudioSource vibes;

		public AudioSource ambient;

		public AudioSource music;

		public AudioSource torch;

		public AudioSource boiler;

		public Light lightChange;

		public Animator AlchemySigns;

		public void PlaySingleVibe() { vibes.Play(); }

		public void StartVibes() {
			vibes.loop = true;

			vibes.Play();

			snapShot2.TransitionTo(FadeInTime);
		}

		public void StopVibes() {
			vibes.loop = false;

			snapShot1.TransitionTo(FadeOutTime);
		}

		public void VolUp() {
			float t1 = 0, t2 = 0;

			t1 += Time.deltaTime / 2;

			t2 += Time.deltaTime / FadeInTime;

			ambient.volume = Mathf.Lerp(ambient.volume, 1, t1);

			lightChange.intensity = Mathf.Lerp(lightChange.intensity, 0.2f, t2);

			music.volume = Mathf.Lerp(music.volume, 0, t2);

			torch.volume = Mathf.Lerp(torch.volume, 0, t2);

			boiler.volume = Mathf.Lerp(boiler.volume, 0, t2);
		}

		public void VolDown() {
			// Once ambient reaches 0 the whole method returns early, leaving the light and the
			// other sources where they are.
			if(ambient.volume <= 0) { return; }

			float t1 = 0, t2 = 0;

			t1 += Time.deltaTime / 2;

			t2 += Time.deltaTime / FadeOutTime;

			ambient.volume = Mathf.Lerp(ambient.volume, 0, t1);

			lightChange.intensity = Mathf.Lerp(lightChange.intensity, 0.4f, t2);

			music.volume = Mathf.Lerp(music.volume, 0.5f, t2);

			torch.volume = Mathf.Lerp(torch.volume, 1f, t2);

			boiler.volume = Mathf.Lerp(boiler.volume, 1f, t2);
		}

		void Awake() { vibes = GetComponent<AudioSource>(); }
	}
}
