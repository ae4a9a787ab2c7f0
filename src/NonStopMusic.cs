/*
 * Keeps one music source going across scene loads and picks its clip and target volume by chapter.
 * The loaded scene's name is looked up, ignoring case, in four scene lists. The index of the first
 * list that contains it selects both the clip and one of four volumes. Update fades in toward that
 * volume and crossfades through silence when the chapter's clip differs from the one playing. In
 * scenes that no list names, it fades out.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LostInBardo {
	public class NonStopMusic : MonoBehaviour {
		private AudioSource _source;

		private bool _changeDone = true, _contains;

		private float _maxVol;

		private int _act;

		[Header("Music")]
		public AudioClip[] music;

		[Header("Volume")]
		[Range(0, 1)]
		public float volume1;

		[Range(0, 1)]
		public float volume2, volume3, volume4;

		[Header("Fades")]
		[Range(0, 5)]
		public float fadeInTime;

		[Range(0, 5)]
		public float fadeOutTime;

		[Header("Scenes")]
		private string[][] _chapters = new string[4][];

		public string[] Chapter1, Chapter2, Chapter3, Chapter4;

		void FadeIn() {
			float t = 0;

			t += Time.deltaTime / fadeInTime;

			_source.volume = Mathf.Lerp(_source.volume, _maxVol, t);
		}

		void FadeOut() {
			float t = 0;

			t += Time.deltaTime / fadeOutTime;

			_source.volume = Mathf.Lerp(_source.volume, 0, t);
		}

		void SetVolume() {
			switch(_act) {
				case 0:
					_maxVol = volume1;

					break;
				case 1:
					_maxVol = volume2;

					break;
				case 2:
					_maxVol = volume3;

					break;
				case 3:
					_maxVol = volume4;

					break;
			}
		}

		void ChangeMusic() {
			float t = 0;

			t += Time.deltaTime / 2;

			_source.volume = Mathf.Lerp(_source.volume, 0, t);
			
			// At 60 frames per second each frame removes about 0.8% of the volume. Falling from 1
			// to below 0.001 therefore takes roughly 830 frames, about 14 seconds, before the clip
			// swaps.
			if(_source.volume < 0.001) {
				_source.Stop();

				_source.clip = music[_act];

				SetVolume();

				_source.Play();

				_changeDone = true;
			}
		}

		void Awake() {
			_chapters[0] = Chapter1;

			_chapters[1] = Chapter2;

			_chapters[2] = Chapter3;

			_chapters[3] = Chapter4;

			SceneManager.sceneLoaded += OnSceneLoaded;

			_source = GetComponent<AudioSource>();

			_source.volume = _maxVol;
		}

		void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
			_contains = false;

			_act = System.Array.FindIndex(_chapters, c => System.Array.Exists(c, s => scene.name.Equals(s, System.StringComparison.OrdinalIgnoreCase)));

			if(_act != -1) {
				_contains = true;

				if(!_source.isPlaying) {
					SetVolume();

					_source.clip = music[_act];

					_source.Play();
				} else if(_source.clip != music[_act]) { _changeDone = false; }
			}
		}

		void Update() {
			if(_contains) {
				if(!_changeDone) {
					ChangeMusic();
				} else { FadeIn(); }
			} else { FadeOut(); }
		}
	}
}
