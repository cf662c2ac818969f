/*
 * Holds process-wide settings and shared audio state in a lazily created singleton. Ball keeps one
 * throttled player per ball size here, plus a round-robin list of pop players, each paired with
 * its last play time in milliseconds. BallPool reads MaxBalls to size the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using SagoAudio;
using SagoBiz;
using System;
using SagoDebug;

namespace SoundBox
{
    public class Game : UnityEngine.Object
    {
        [NonSerialized] protected static Game s_Instance;

        public static Game Instance
        {
            get
            {
                s_Instance = s_Instance ?? new Game();
                return s_Instance;
            }
        }

        public float? ScaleMod
        {
            get
            {
                m_Scale = m_Scale ?? GetScaleMod();
                return m_Scale;
            }
        }
        [NonSerialized] protected float? m_Scale;


        /// <summary>
        /// A struct, so reads from the dictionary or list are copies, and Ball writes the updated
        /// copy back after changing timeStamp.
        /// </summary>
        public struct AudioPlayerTimeStamped 
        {
            public long timeStamp;
            public AudioPlayer player;

            public AudioPlayerTimeStamped(long timeStamp, AudioPlayer player)
            {
                this.timeStamp = timeStamp;
                this.player = player;
            }
        }

        public Dictionary<BallSize, AudioPlayerTimeStamped> BallAudioPlayers
        {
            get
            {
                m_BallAudioPlayers = m_BallAudioPlayers ?? new Dictionary<BallSize, AudioPlayerTimeStamped>();
                return m_BallAudioPlayers;
            }
            set
            {
                m_BallAudioPlayers = value;
            }
        }
        [NonSerialized] protected Dictionary<BallSize, AudioPlayerTimeStamped> m_BallAudioPlayers;

        public List<AudioPlayerTimeStamped> PopAudioPlayers
        {
            get
            {
                m_PopAudioPlayers = m_PopAudioPlayers ?? new List<AudioPlayerTimeStamped>();
                return m_PopAudioPlayers;
            }
            set
            {
                m_PopAudioPlayers = value;
            }
        }
        [NonSerialized] protected List<AudioPlayerTimeStamped> m_PopAudioPlayers;

        public int? MaxBalls
        {
            get
            {
                // Fixed on first read: 20 on slow devices, 35 otherwise.
                m_MaxBalls = m_MaxBalls ?? (IsSlowDevice ? 20 : 35);
                return m_MaxBalls;
            }
        }
        [NonSerialized] protected int? m_MaxBalls;

        /// <summary>
        /// True only when a Controller instance exists and its operating system version, converted
        /// to an integer, is 15 or lower. Evaluated on every read.
        /// </summary>
        public bool IsSlowDevice
        {
            get
            {
                if (Controller.Instance &&
                    Convert.ToInt32(Controller.Instance.Native.OperatingSystemVersion) <= 15)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// True when the aspect ratio is within 0.01 of 16 / 9 ≈ 1.778. For example, 1920×1080
        /// passes and 2436×1125 (≈ 2.165) does not.
        /// </summary>
        public bool Is16x9()
        {
            var epsilon = 0.01f;
            var aspectRatio = (float)Screen.width/(float)Screen.height;
            if (Mathf.Abs(aspectRatio - (16f/9f)) < epsilon)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Constant; ScaleMod caches it on first read.
        /// </summary>
        protected float GetScaleMod()
        {
            return 1.25f;
        }
    }
}
