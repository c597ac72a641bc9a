// Stand-in for UnityEngine's audio types: plain holders of the values the game sets. Nothing is heard.
using System.Collections.Generic;
namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public class AudioClip : Object { }
    public class AudioListener : Behaviour { public static float volume = 1; }
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1, spatialBlend, maxDistance = 500;
        public bool loop, playOnAwake = true, spatialize;
        public AudioRolloffMode rolloffMode;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public void Play() { }
        public void Stop() { }
        public void Pause() { }
        public void UnPause() { }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1) { }
    }
}
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
    /// <summary>
    /// SetFloat accepts every name and returns true, unlike Unity, which returns false when the
    /// mixer exposes no parameter of that name.
    /// </summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        /// <summary>Sets an exposed parameter; always found.</summary>
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
    }
}
