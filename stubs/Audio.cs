// Stand-in for the Unity engine (UnityEngine AudioSource, AudioClip, UnityEngine.Audio.AudioMixer): not the real engine; only what the game's scripts call. Nothing is decoded or heard.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Only the name is known (the file name without extension); clips have no length, so a playing clip plays until stopped.</summary>
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        bool m_playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool loop { get; set; }

        /// <summary>Played, with a clip, on an enabled source whose object is active.</summary>
        public bool isPlaying => m_playing && clip != null && enabled && gameObject != null && gameObject.activeInHierarchy;

        public void Play() => m_playing = true;

        /// <summary>Render shows it once, as "♪ name (once)".</summary>
        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null && enabled && gameObject != null && gameObject.activeInHierarchy) { Engine.oneShots.Add(clip.name); }
        }

        internal override void AfterClone() => m_playing = false;
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Parameters exist only once the host exposes them.</summary>
    public class AudioMixer : ScriptableObject
    {
        readonly Dictionary<string, float> exposed = new Dictionary<string, float>();

        /// <summary>Host API: makes a parameter exist, with its value.</summary>
        public void Expose(string name, float value) => exposed[name] = value;

        public bool SetFloat(string name, float value)
        {
            if (!exposed.ContainsKey(name)) { return false; }
            exposed[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => exposed.TryGetValue(name, out value);
    }
}
