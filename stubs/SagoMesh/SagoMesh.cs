// Stand-in for the SagoMesh library: mesh animations (frames of meshes at a frame rate) and the
// animator that plays them on a MeshFilter and tells its observers. A small working replacement
// written from SoundBox's calls.
using UnityEngine;

namespace SagoMesh
{
    public class MeshAnimation : ScriptableObject
    {
        [SerializeField] public Mesh[] m_Frames;
        [SerializeField] public float m_FramesPerSecond = 12f;
    }

    public interface IMeshAnimatorObserver
    {
        void OnMeshAnimatorJump(MeshAnimator animator);
        void OnMeshAnimatorPlay(MeshAnimator animator);
        void OnMeshAnimatorStop(MeshAnimator animator);
    }

    public class MeshAnimationSource : MonoBehaviour
    {
        [SerializeField] protected MeshAnimation m_Animation;

        public MeshAnimation Animation
        {
            get { return m_Animation; }
            set { m_Animation = value; }
        }
    }

    /// <summary>
    /// Plays the source's frames once at their rate, showing each on the MeshFilter, and calls the
    /// IMeshAnimatorObserver components on its GameObject: Play, Jump at every frame change, Stop
    /// after the last frame or on Stop().
    /// </summary>
    public class MeshAnimator : MonoBehaviour
    {
        [SerializeField] public bool m_PlayOnStart;
        [System.NonSerialized] protected float m_Elapsed;

        public int CurrentIndex { get; protected set; }

        protected bool IsPlaying { get; set; }

        public void Play()
        {
            IsPlaying = true;
            m_Elapsed = CurrentIndex / Animation.m_FramesPerSecond;
            foreach (var observer in GetComponents<IMeshAnimatorObserver>())
            {
                observer.OnMeshAnimatorPlay(this);
            }
        }

        public void Stop()
        {
            if (IsPlaying)
            {
                IsPlaying = false;
                foreach (var observer in GetComponents<IMeshAnimatorObserver>())
                {
                    observer.OnMeshAnimatorStop(this);
                }
            }
        }

        public void Jump(int index)
        {
            CurrentIndex = index;
            GetComponent<MeshFilter>().mesh = Animation.m_Frames[index];
            foreach (var observer in GetComponents<IMeshAnimatorObserver>())
            {
                observer.OnMeshAnimatorJump(this);
            }
        }

        protected MeshAnimation Animation
        {
            get { return GetComponent<MeshAnimationSource>().Animation; }
        }

        protected void Start()
        {
            if (m_PlayOnStart)
            {
                Jump(0);
                Play();
            }
        }

        protected void Update()
        {
            if (IsPlaying)
            {
                m_Elapsed += Time.deltaTime;
                int index = Mathf.FloorToInt(m_Elapsed * Animation.m_FramesPerSecond);
                if (index >= Animation.m_Frames.Length)
                {
                    Stop();
                }
                else if (index != CurrentIndex)
                {
                    Jump(index);
                }
            }
        }
    }
}
