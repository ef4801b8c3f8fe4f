// Plain stand-in of the Unity engine (not Unity's code): audio plays nothing; an AudioSource
// records what it played, the mixer keeps its exposed values and the snapshot last taken.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public bool mute;

        public bool isPlaying { get; private set; }

        // What this source played, in order (clips by name), for a test to read.
        public List<string> played = new List<string>();

        internal override void OnCloned()
        {
            played = new List<string>();
        }

        public void Play()
        {
            isPlaying = true;
            played.Add(clip == null ? "" : clip.name);
        }

        public void PlayDelayed(float delay)
        {
            Play();
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            played.Add(oneShot == null ? "" : oneShot.name);
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _values = new Dictionary<string, float>();

        public AudioMixerSnapshot currentSnapshot;

        public bool SetFloat(string name, float value)
        {
            _values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return _values.TryGetValue(name, out value);
        }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer;

        public void TransitionTo(float timeToReach)
        {
            if (audioMixer != null)
            {
                audioMixer.currentSnapshot = this;
            }
        }
    }
}
