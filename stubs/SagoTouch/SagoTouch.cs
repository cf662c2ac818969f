// Stand-in for the SagoTouch library: touches that last as long as the finger, a dispatcher that
// hands them to observers each frame, and camera helpers. A small working replacement written from
// SoundBox's calls.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SagoTouch
{
    /// <summary>
    /// Screen pixels; PreviousPosition is where the finger was one frame earlier.
    /// </summary>
    public class Touch
    {
        public Vector2 Position { get; internal set; }
        public Vector2 PreviousPosition { get; internal set; }
        public Vector2 InitialPosition { get; internal set; }
    }

    public interface IMultiTouchObserver
    {
        void OnTouchesBegan(Touch[] touches);
        void OnTouchesMoved(Touch[] touches);
        void OnTouchesEnded(Touch[] touches);
        void OnTouchesCancelled(Touch[] touches);
    }

    /// <summary>
    /// Made on first use and kept through scene loads. While its GameObject is off it dispatches
    /// nothing.
    /// </summary>
    public class TouchDispatcher : MonoBehaviour
    {
        protected static TouchDispatcher s_Instance;
        protected readonly List<KeyValuePair<IMultiTouchObserver, int>> m_Observers = new List<KeyValuePair<IMultiTouchObserver, int>>();
        protected readonly Dictionary<int, Touch> m_Touches = new Dictionary<int, Touch>();

        public static TouchDispatcher Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    var gameObject = new GameObject("TouchDispatcher");
                    DontDestroyOnLoad(gameObject);
                    s_Instance = gameObject.AddComponent<TouchDispatcher>();
                }
                return s_Instance;
            }
        }

        /// <summary>
        /// The touches it holds, those ending in this frame included until their call is over.
        /// </summary>
        public int TouchCount
        {
            get { return m_Touches.Count; }
        }

        /// <summary>
        /// Higher priority is called first.
        /// </summary>
        public void Add(IMultiTouchObserver observer, int priority)
        {
            Remove(observer);
            int index = m_Observers.FindIndex(entry => entry.Value < priority);
            m_Observers.Insert(index < 0 ? m_Observers.Count : index, new KeyValuePair<IMultiTouchObserver, int>(observer, priority));
        }

        public void Remove(IMultiTouchObserver observer)
        {
            m_Observers.RemoveAll(entry => entry.Key == observer);
        }

        protected void Update()
        {
            var phases = new Dictionary<TouchPhase, List<Touch>>();
            foreach (var input in Input.touches)
            {
                Touch touch;
                if (input.phase == TouchPhase.Began)
                {
                    touch = new Touch { InitialPosition = input.position, Position = input.position };
                    m_Touches[input.fingerId] = touch;
                }
                else if (!m_Touches.TryGetValue(input.fingerId, out touch))
                {
                    continue;
                }
                touch.PreviousPosition = touch.Position;
                touch.Position = input.position;
                if (!phases.ContainsKey(input.phase))
                {
                    phases[input.phase] = new List<Touch>();
                }
                phases[input.phase].Add(touch);
            }
            Dispatch(phases, TouchPhase.Began, (observer, touches) => observer.OnTouchesBegan(touches));
            Dispatch(phases, TouchPhase.Moved, (observer, touches) => observer.OnTouchesMoved(touches));
            Dispatch(phases, TouchPhase.Ended, (observer, touches) => observer.OnTouchesEnded(touches));
            Dispatch(phases, TouchPhase.Canceled, (observer, touches) => observer.OnTouchesCancelled(touches));
            foreach (var input in Input.touches.Where(input => input.phase == TouchPhase.Ended || input.phase == TouchPhase.Canceled))
            {
                m_Touches.Remove(input.fingerId);
            }
        }

        protected void Dispatch(Dictionary<TouchPhase, List<Touch>> phases, TouchPhase phase, System.Action<IMultiTouchObserver, Touch[]> call)
        {
            if (phases.ContainsKey(phase))
            {
                foreach (var entry in m_Observers.ToArray())
                {
                    call(entry.Key, phases[phase].ToArray());
                }
            }
        }
    }

    public static class CameraUtils
    {
        /// <summary>
        /// The camera under the transform's root.
        /// </summary>
        public static Camera FindRootCamera(Transform transform)
        {
            return transform.root.GetComponentInChildren<Camera>();
        }

        public static Vector3 TouchToWorldPoint(Touch touch, Transform transform)
        {
            return TouchToWorldPoint(touch, transform, FindRootCamera(transform));
        }

        /// <summary>
        /// The touch's screen point in world space, at the transform's depth.
        /// </summary>
        public static Vector3 TouchToWorldPoint(Touch touch, Transform transform, Camera camera)
        {
            var depth = transform.position.z - camera.transform.position.z;
            return camera.ScreenToWorldPoint(new Vector3(touch.Position.x, touch.Position.y, depth));
        }
    }
}
