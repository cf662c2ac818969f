// Stand-in for the Unity engine's audio (UnityEngine): clips and sources. The audio output prints
// one line per sound started, with the clip's name and the volume it has at the end of that frame.
// A plain stand-in of what SoundBox calls.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;
    }

    public sealed class AudioSource : Component
    {
        internal static readonly List<AudioSource> s_Started = new List<AudioSource>();
        public AudioClip clip;
        public float volume = 1f;
        [NonSerialized] private double m_EndsAt = double.MinValue;

        public bool isPlaying
        {
            get { return Host.Now < m_EndsAt; }
        }

        public void Play()
        {
            m_EndsAt = Host.Now + clip.length;
            s_Started.Add(this);
        }

        public void Stop()
        {
            m_EndsAt = double.MinValue;
        }

        internal static void Flush()
        {
            foreach (var source in s_Started)
            {
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "sound {0} volume {1:0.00}", source.clip.name, source.volume));
            }
            s_Started.Clear();
        }
    }
}
