// Stand-in for UnityEngine's audio (AudioClip, AudioSource) and UnityEngine.Audio's mixer; Unity is not on this machine, nothing is heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
    }

    /// <summary>Plays silently: isPlaying stays true for the clip's length (real time), or until stopped; looping plays forever.</summary>
    public class AudioSource : Behaviour
    {
        float startTime, pausedAt = -1f;
        bool started;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;

        float Now => Time.realtimeSinceStartup;
        float Length => clip != null ? clip.length / (pitch > 0f ? pitch : 1f) : 0f;

        public bool isPlaying => started && pausedAt < 0f && (loop || Now - startTime < Length);

        public void Play()
        {
            if (clip == null) return;
            started = true; pausedAt = -1f; startTime = Now;
        }
        public void Stop() { started = false; pausedAt = -1f; }
        public void Pause() { if (isPlaying) pausedAt = Now; }
        public void PlayOneShot(AudioClip shot) { }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Keeps exposed parameters and the snapshot last transitioned to.</summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        readonly Dictionary<string, AudioMixerSnapshot> snapshots = new Dictionary<string, AudioMixerSnapshot>();
        public AudioMixerSnapshot currentSnapshot { get; internal set; }

        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);

        public AudioMixerSnapshot FindSnapshot(string name)
        {
            if (!snapshots.TryGetValue(name, out AudioMixerSnapshot s))
                snapshots[name] = s = new AudioMixerSnapshot { audioMixer = this, name = name };
            return s;
        }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; internal set; }
        public void TransitionTo(float timeToReach) { if (audioMixer != null) audioMixer.currentSnapshot = this; }
    }
}
