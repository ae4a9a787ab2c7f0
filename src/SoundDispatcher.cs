/*
 * Singleton that plays named clips from a SoundsLibrary resource and drives the Music and SFX
 * mixer parameters. The volume setters map a 0..1 value through an animation curve onto the mixer
 * and store the raw value in PlayerPrefs, and the stored values are applied one frame after Awake.
 * Without a caller source, clips reuse or create a cached AudioSource on this object, one per
 * clip, scaled by the sounds volume; a caller's source is scaled for a while and restored by a
 * coroutine. Instance and the library are set in Start, so PlaySound needs Start to have run.
 */
namespace LostInBardo
{
    using System.Collections;
    using System.Collections.Generic;

    using UnityEngine;
    using UnityEngine.Audio;

    public class SoundDispatcher : MonoBehaviour
    {
        private const float Db = 80.0f;

        [SerializeField]
        private AudioMixer _mixer;

        [SerializeField]
        private AnimationCurve _volumeDistribution;

        [Header("Values from 0 to 1")]
        [SerializeField]
        private float _defaultMusicVolume = 0.75f;

        [SerializeField]
        private float _defaultSoundsVolume = 1.0f;

        private float _musicVolume;

        private float _soundsVolume;

        private SoundsLibrary _library;
        private AudioSource _musicSource;

        private readonly List<AudioSource> _cachedSources = new List<AudioSource>();

        public static SoundDispatcher Instance { get; private set; }

        public float MusicVolume
        {
            get
            {
                return _musicVolume;
            }

            set
            {
                _musicVolume = value;
                _mixer.SetFloat("Music", _volumeDistribution.Evaluate(value));
                PlayerPrefs.SetFloat("MusicVol", value);
            }
        }

        public float SoundsVolume
        {
            get
            {
                return _soundsVolume;
            }

            set
            {
                _soundsVolume = value;
                _mixer.SetFloat("SFX", _volumeDistribution.Evaluate(value));
                PlayerPrefs.SetFloat("SoundVol", value);
            }
        }

        private void Awake()
        {
            StartCoroutine(DelayedInit());
        }

        private IEnumerator DelayedInit()
        {
            yield return null;
            MusicVolume = PlayerPrefs.GetFloat("MusicVol", _defaultMusicVolume);
            SoundsVolume = PlayerPrefs.GetFloat("SoundVol", _defaultSoundsVolume);
            yield break;
        }

        // Use this for initialization
        public void Start()
        {
            Instance = this;
            _library = Resources.Load("SoundsLibrary") as SoundsLibrary;
            if (_library == null)
            {
                Debug.LogError("[SoundDispatcher] Couldn't find sounds library!");
            }
        }

        public void PlaySound(string clipName, bool loop = false, AudioSource source = null)
        {   
            AudioClip clip = _library.GetAudioClip(clipName);
            
            if (clip != null)
            {
                if (source == null)
                {
                    // Volume and pitch come from the clip's library entry; an unknown name never
                    // reaches here, because the clip would be null.
                    var sound = CreateAudioSource(clip, loop, _library.GetVolume(clipName), _library.GetPitch(clipName));
                    sound.Play();
                }
                else
                {
                    // A source supplied by the caller is scaled by SoundsVolume only while the
                    // clip lasts, or while a loop plays, then gets its original volume back.
                    var prepVolume = source.volume;
                    source.volume = prepVolume * SoundsVolume;
                    source.clip = clip;
                    source.loop = loop;
                    source.Play();
                    StartCoroutine(ResetSourceVolume(clip.length, source, prepVolume));
                }
            }
            else
            {
                Debug.LogError("[SoundDispatcher] Couldn't find sound " + clipName);
            }
        }

        public void StopAllSounds()
        {
            // Only sources created by this dispatcher are stopped; sources passed in by callers
            // are not tracked.
            foreach (var source in _cachedSources)
            {
                source.Stop();
            }
        }

        private IEnumerator ResetSourceVolume(float time, AudioSource source, float volume)
        {
            yield return new WaitForSeconds(time);
            // After one clip length, a looping source keeps its scaled volume until it stops
            // playing or stops looping.
            while (source.loop && source.isPlaying)
            {
                yield return null;
            }
            source.volume = volume;
        }

        private AudioSource CreateAudioSource(AudioClip clip, bool loop = false, float volume = 1.0f, float pitch = 1.0f)
        {
            // Sources are keyed by clip: asking again for a cached clip returns that source with a
            // refreshed volume, but it keeps its earlier loop and pitch settings.
            var existingSource = _cachedSources.Find(audioSource => audioSource.clip == clip);
            if (existingSource != null)
            {
                existingSource.volume = volume * _soundsVolume;
                return existingSource;
            }

            var sound = gameObject.AddComponent<AudioSource>();

            _cachedSources.Add(sound);

            sound.clip = clip;
            sound.volume = volume * _soundsVolume;
            sound.pitch = pitch;
            sound.loop = loop;
            // ignoreListenerVolume keeps these sources independent of AudioListener.volume,
            // leaving loudness to the mixer and _soundsVolume.
            sound.ignoreListenerVolume = true;
            sound.playOnAwake = false;
            sound.rolloffMode = AudioRolloffMode.Linear;

            return sound;
        }
    }
}
