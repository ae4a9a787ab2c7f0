/*
 * Asset that maps clip names to clips, pitches and volumes through index-aligned lists; each
 * lookup finds the name's first index and reads that position in the requested list.
 */
namespace LostInBardo
{
    using System.Collections.Generic;
    using System.Linq;

    using UnityEngine;

    public class SoundsLibrary : ScriptableObject
    {
        public List<AudioClip> AudioClips;
        public List<string> AudioClipNames;

        public List<float> Pitches;
        public List<float> Volumes;

        public AudioClip GetAudioClip(string name)
        {
            return AudioClipNames.Contains(name) ? AudioClips.ElementAt(AudioClipNames.IndexOf(name)) : null;
        }

        public float GetVolume(string name)
        {
            return AudioClipNames.Contains(name) ? Volumes.ElementAt(AudioClipNames.IndexOf(name)) : 0f;
        }

        public float GetPitch(string name)
        {
            // An unknown name gives a null clip and 0 for both volume and pitch.
            return AudioClipNames.Contains(name) ? Pitches.ElementAt(AudioClipNames.IndexOf(name)) : 0f;
        }
    }
}
