/*
 * Fades a full-screen UI Image between opaque and transparent, and fades the volume of every
 * AudioSource not tagged NoFade along with it. Each Fade call first cancels any running fade. It
 * then starts FadeIn or FadeOut, which work out the colors, collect the sources and place the
 * screen and audio parts on one shared timeline. FadeRoutine does the per-frame lerping until the
 * longer part ends. After that, FadeOut mutes the sources and the optional callback runs.
 */
using System;
using System.Collections;
using System.Linq;
using Com.LuisPedroFonseca.ProCamera2D;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace LostInBardo
{

	[RequireComponent(typeof(Image))]
	public class FadeInOut : MonoBehaviour
	{
		[Header("Video")] [SerializeField] private float _fadeInTime;

		[SerializeField] private float _fadeOutTime;

		[Header("Audio")] [SerializeField] private float _audioFadeInTime;

		[SerializeField] private float _audioFadeOutTime;

		/// <summary>
		/// Reads the live alpha, so it is 1 after a completed screen fade out and 0 after a fade
		/// in.
		/// </summary>
		public float Alpha
		{
			get { return GetComponent<Image>().color.a; }
		}

		public enum FadeDirection
		{
			In,
			Out
		}

		/// <summary>
		/// Flags combine with |, and NoAudio and Default are aliases of NoFadeAudio and None.
		/// ForceStartState makes the image jump to the opposite extreme alpha first instead of
		/// fading from its current alpha.
		/// </summary>
		[Flags]
		public enum Options
		{
			None = 0, Default = None, NoAudio = NoFadeAudio,
			NoFadeScreen	 = 1,
			NoFadeAudio		= 2,
			ForceStartState = 4
		}

		/// <summary>
		/// Holds the per-fade state for one source. It prefers an IFadeable component on the
		/// source's object and otherwise wraps the AudioSource itself.
		/// </summary>
		private class Audio
		{
			private readonly IFadeable _fadeable;
			private readonly float _fromVolume;
			private readonly float _toVolume;

			public Audio(AudioSource source, float fromVolume, float toVolume)
			{
				_fadeable = source.GetComponent<IFadeable>() ?? new AudioSourceWrapper(source);
				_fromVolume = fromVolume;
				_toVolume = toVolume;
			}

			public void Fade(float t)
			{
				var volume = Mathf.Lerp(_fromVolume, _toVolume, t);
				_fadeable.Fade = volume;
			}

			public void OnFadeOutComplete()
			{
				_fadeable.OnFadeOutComplete();
			}
		}

		/// <summary>
		/// Treats the fade value as a factor on the volume captured at construction, so a source
		/// built at 0.8 plays at 0.4 when the fade value is 0.5.
		/// </summary>
		private class AudioSourceWrapper : IFadeable
		{
			private readonly AudioSource _source;
			private readonly float _originalVolume;

			public AudioSourceWrapper(AudioSource source)
			{
				_source = source;
				_originalVolume = source.volume;
			}

			public float Fade
			{
				set { _source.volume = _originalVolume * value; _source.mute = false; }
			}

			public void OnFadeOutComplete()
			{
				// Restoring the volume while muting means the wrapper built on the next fade reads
				// the full level instead of zero.
				_source.volume = _originalVolume;
				_source.mute = true;
			}
		}

		public void Fade(FadeDirection direction, Options options = 0, Action action = null)
		{
			// A running fade is dropped part-way, so its callback never runs and, for a fade out,
			// its sources are never muted.
			StopAllCoroutines();

			if (direction == FadeDirection.In)
			{
				StartCoroutine(FadeIn(_fadeInTime, _audioFadeInTime, options, action));
			}
			else
			{
				StartCoroutine(FadeOut(_fadeOutTime, _audioFadeOutTime, options, action));
			}
		}

		public void Fade(FadeDirection direction, float time, Options options = 0, Action action = null)
		{
			StopAllCoroutines();

			if (direction == FadeDirection.In)
			{
				StartCoroutine(FadeIn(time, time, options, action));
			}
			else
			{
				StartCoroutine(FadeOut(time, time, options, action));
			}
		}

		private IEnumerator FadeOut(float screenDuration, float audioDuration, Options options, Action action)
		{
			var forceStartState = (options & Options.ForceStartState) != 0;
			var fadeAudio = (options & Options.NoFadeAudio) == 0;
			var fadeScreen = (options & Options.NoFadeScreen) == 0;

			// Video

			Image image = null;
			var startColor = Color.black;
			var endColor = Color.black;
			if (fadeScreen)
			{
				image = GetComponent<Image>();
				startColor = forceStartState ? new Color(image.color.r, image.color.g, image.color.b, 0) : image.color;
				endColor = new Color(image.color.r, image.color.g, image.color.b, 1);

				// When the alpha is already at its target, the screen part takes no time and
				// cannot stretch the shared timeline.
				if (Mathf.Approximately(startColor.a, endColor.a))
				{
					screenDuration = 0;
				}
			}
			else
			{
				screenDuration = 0;
			}

			// Audio
			Audio[] audios = null;
			if (fadeAudio)
			{
				audios = CollectAudioSources(1, 0);
			}
			else
			{
				audioDuration = 0;
			}

			var now = Time.time;
			var fullDuration = Mathf.Max(screenDuration, audioDuration);
			var endTime = now + fullDuration;

			// Both parts end together at endTime and the shorter one starts later. For example,
			// with 2 s of screen and 1 s of audio, the audio runs from now+1 to now+2.
			var screenEndTime = endTime;
			var screenStartTime = screenEndTime - screenDuration;

			var audioEndTime = endTime;
			var audioStartTime = audioEndTime - audioDuration;

			var routine = FadeRoutine(endTime, image, screenStartTime, screenEndTime, startColor, endColor, audios, audioStartTime, audioEndTime);
			while (routine.MoveNext())
			{
				yield return null;
			}

			// Mute
			if (fadeAudio && audios != null)
			{
				foreach (var audio in audios)
				{
					audio.OnFadeOutComplete();
				}
			}

			// The callback runs one frame after the final fade step, and only if no later Fade
			// call stopped this coroutine.
			if (action != null)
			{
				action();
			}
		}

		private IEnumerator FadeIn(float screenDuration, float audioDuration, Options options, Action action)
		{
			var forceStartState = (options & Options.ForceStartState) != 0;
			var fadeAudio = (options & Options.NoFadeAudio) == 0;
			var fadeScreen = (options & Options.NoFadeScreen) == 0;

			// Video

			Image image = null;
			var startColor = Color.black;
			var endColor = Color.black;
			if (fadeScreen)
			{
				image = GetComponent<Image>();
				startColor = forceStartState ? new Color(image.color.r, image.color.g, image.color.b, 1) : image.color;
				endColor = new Color(image.color.r, image.color.g, image.color.b, 0);

				if (Mathf.Approximately(startColor.a, endColor.a))
				{
					screenDuration = 0;
				}
			}
			else
			{
				screenDuration = 0;
			}

			// Audio
			Audio[] audios = null;
			if (fadeAudio)
			{
				audios = CollectAudioSources(0, 1);
			}
			else
			{
				audioDuration = 0;
			}

			var now = Time.time;
			var fullDuration = Mathf.Max(screenDuration, audioDuration);
			var endTime = now + fullDuration;

			// Unlike a fade out, both parts start now and the shorter one finishes early.
			var screenStartTime = now;
			var screenEndTime = now + screenDuration;

			var audioStartTime = now;
			var audioEndTime = now + audioDuration;

			var routine = FadeRoutine(endTime, image, screenStartTime, screenEndTime, startColor, endColor, audios, audioStartTime, audioEndTime);
			while (routine.MoveNext())
			{
				yield return null;
			}

			if (action != null)
			{
				action();
			}
		}

		private IEnumerator FadeRoutine(float endTime, Image image, float screenStartTime, float screenEndTime, Color startColor, Color endColor, Audio[] audios, float audioStartTime,
			float audioEndTime)
		{
			var done = false;
			while (!done)
			{
				var now = Time.time;

				// Clamping now makes the last pass evaluate both parts at exactly endTime however
				// late the frame lands. A zero-length fade goes straight to this pass.
				if (now >= endTime)
				{
					now = endTime;
					done = true;
				}

				if (image != null)
				{
					var t = Utils.RemapClamp(now, screenStartTime, screenEndTime, 0, 1);
					image.color = Color.Lerp(startColor, endColor, t);
				}

				if (audios != null)
				{
					var t = Utils.RemapClamp(now, audioStartTime, audioEndTime, 0, 1);
					foreach (var audio in audios)
					{
						audio.Fade(t);
					}
				}

				yield return null;
			}
		}

		private Audio[] CollectAudioSources(float fromVolume, float toVolume)
		{
			// Sources are gathered once at the start of a fade, so sources created during the fade
			// are left alone.
			return (from source in FindObjectsOfType<AudioSource>() where !source.CompareTag("NoFade") select new Audio(source, fromVolume, toVolume)).ToArray();
		}
	}
}
