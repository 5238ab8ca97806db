// Engine stand-in: the audio types. No sound is made: an AudioSource keeps its clip, volume, loop
// and playing state, its playback position follows the clock while it plays; a mixer keeps the
// values set on it and its groups.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] private float m_Length;

        /// <summary>The clip's length in seconds (0 for blank art).</summary>
        public float length => m_Length;
    }

    public class AudioSource : Behaviour
    {
        private float m_Volume = 1f;
        private bool m_Playing;
        private float m_PlayedFrom;
        private float m_Time;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        /// <summary>The playback position in seconds.</summary>
        public float time
        {
            get
            {
                float length = clip != null ? clip.length : 0f;
                if (!m_Playing || length <= 0f) return m_Playing ? 0f : m_Time;
                float t = Time.unscaledTime - m_PlayedFrom;
                return loop ? t % length : Mathf.Min(t, length);
            }
        }

        /// <summary>Plays the clip, from where it was paused or else from the start.</summary>
        public void Play()
        {
            m_PlayedFrom = Time.unscaledTime - m_Time;
            m_Playing = true;
        }

        public void Pause()
        {
            m_Time = time;
            m_Playing = false;
        }

        public void Stop()
        {
            m_Time = 0f;
            m_Playing = false;
        }
    }

    public class AudioListener : Behaviour
    {
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }

    public class AudioMixer : Object
    {
        [SerializeField] private List<AudioMixerGroup> m_Groups = new List<AudioMixerGroup>();
        private Dictionary<string, float> m_Values = new Dictionary<string, float>();

        /// <summary>The groups whose name holds subPath. A mixer here is blank art, so a group asked for that it lacks is made, blank.</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            List<AudioMixerGroup> found = m_Groups.FindAll(g => g.name.IndexOf(subPath, StringComparison.OrdinalIgnoreCase) >= 0);
            if (found.Count == 0)
            {
                var group = new AudioMixerGroup { name = subPath };
                m_Groups.Add(group);
                found.Add(group);
            }
            return found.ToArray();
        }

        public bool SetFloat(string name, float value)
        {
            m_Values[name] = value;
            return true;
        }

        /// <summary>The value last set for the exposed parameter; false (and 0) if none was.</summary>
        public bool GetFloat(string name, out float value)
        {
            return m_Values.TryGetValue(name, out value);
        }
    }
}
