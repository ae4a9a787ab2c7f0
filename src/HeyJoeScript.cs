/*
 * Plays one track across scenes. Each scene load starts it in two named scenes and leaves it to
 * fade out elsewhere. Update eases volume, reverb dry level and low-pass cutoff toward their
 * targets every frame, muffled in mainSceneActTwo and clear in campInside. A load stops playback
 * first whenever the player controller's last outfit is not "Act2".
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LostInBardo {
	public class HeyJoeScript : MonoBehaviour {
		public string mainSceneActTwo, campInside;

		private bool _rightScene, _room;

		private AudioSource _music;

		private AudioReverbFilter _reverb;

		private AudioLowPassFilter _filter;

		public float _maxVol, fadeInTime, fadeOutTime;

		void Start() {
			_music = GetComponent<AudioSource>();

			_reverb = GetComponent<AudioReverbFilter>();

			_filter = GetComponent<AudioLowPassFilter>();

			SceneManager.sceneLoaded += OnSceneLoaded;
		}

		void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
			if(PlayerController.Instance.LastOutfit != "Act2") { _music.Stop(); }

			if(scene.name.Equals(mainSceneActTwo)) {
				if(!_music.isPlaying) { _music.Play(); }

				_room = true;

				_rightScene = true;
			} else if(scene.name.Equals(campInside)) {
				if(!_music.isPlaying) { _music.Play(); }

				_room = false;

				_rightScene = true;
			} else { _rightScene = false; }
		}

		/// <summary>
		/// Each call moves the cutoff deltaTime/0.3 of the way to 3000 Hz. At 60 frames per second
		/// that is about 5.6% of the remaining gap per frame, so the change slows near the target.
		/// </summary>
		void FilterIn() {
			float t = 0;

			t += Time.deltaTime / 0.3f;

			_filter.cutoffFrequency = Mathf.Lerp(_filter.cutoffFrequency, 3000, t);
		}

		void FilterOut() {
			float t = 0;

			t += Time.deltaTime / 0.3f;

			_filter.cutoffFrequency = Mathf.Lerp(_filter.cutoffFrequency, 22000, t);
		}

		void ReverbIn() {
			float t = 0;

			t += Time.deltaTime / fadeInTime;

			_reverb.dryLevel = Mathf.Lerp(_reverb.dryLevel, -2000, t);
		}

		void ReverbOut() {
			float t = 0;

			t += Time.deltaTime / fadeInTime;

			_reverb.dryLevel = Mathf.Lerp(_reverb.dryLevel, 0, t);
		}

		void FadeIn() {
			float t = 0;

			t += Time.deltaTime / fadeInTime;

			_music.volume = Mathf.Lerp(_music.volume, _maxVol, t);
		}

		void FadeOut() {
			float t = 0;

			t += Time.deltaTime / fadeOutTime;
		
			_music.volume = Mathf.Lerp(_music.volume, 0, t);
		}

		void Update() {
			if(_rightScene) {
				if(_room) {
					ReverbIn();

					FilterIn();
				} else {
					ReverbOut();

					FilterOut();
				}

				FadeIn();
			} else { FadeOut(); }
		}
	}
}
