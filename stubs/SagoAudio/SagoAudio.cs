// Stand-in for the SagoAudio library: an audio manager, made on first use and kept, whose players
// play clips through the engine's audio sources. A small working replacement written from SoundBox's
// calls.
using UnityEngine;

namespace SagoAudio
{
    public class AudioManager : MonoBehaviour
    {
        protected static AudioManager s_Instance;
        [System.NonSerialized] protected Transform m_Transform;

        public static AudioManager Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    var gameObject = new GameObject("AudioManager");
                    DontDestroyOnLoad(gameObject);
                    s_Instance = gameObject.AddComponent<AudioManager>();
                }
                return s_Instance;
            }
        }

        public Transform Transform
        {
            get
            {
                m_Transform = m_Transform ?? GetComponent<Transform>();
                return m_Transform;
            }
        }

        /// <summary>
        /// Starts the clip on an idle player under this manager, or on a new one.
        /// </summary>
        public AudioPlayer Play(AudioClip clip)
        {
            AudioPlayer player = null;
            for (int index = 0; index < Transform.childCount && player == null; index++)
            {
                var child = Transform.GetChild(index);
                player = child.gameObject.activeSelf ? null : child.GetComponent<AudioPlayer>();
            }
            if (player == null)
            {
                var gameObject = new GameObject("AudioPlayer");
                gameObject.transform.parent = Transform;
                gameObject.AddComponent<AudioSource>();
                player = gameObject.AddComponent<AudioPlayer>();
            }
            player.gameObject.SetActive(true);
            player.GetComponent<AudioSource>().clip = clip;
            player.Play();
            return player;
        }
    }

    /// <summary>
    /// A player not marked DontPool turns idle again when its clip ends.
    /// </summary>
    public class AudioPlayer : MonoBehaviour
    {
        [System.NonSerialized] protected AudioSource m_AudioSource;

        public bool DontPool { get; set; }

        public float Volume
        {
            get { return AudioSource.volume; }
            set { AudioSource.volume = value; }
        }

        public void Play()
        {
            AudioSource.Play();
        }

        public void Stop()
        {
            AudioSource.Stop();
        }

        protected AudioSource AudioSource
        {
            get
            {
                m_AudioSource = m_AudioSource ?? GetComponent<AudioSource>();
                return m_AudioSource;
            }
        }

        protected void Update()
        {
            if (!DontPool && !AudioSource.isPlaying)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
