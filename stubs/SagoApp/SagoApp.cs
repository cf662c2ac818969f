// Stand-in for the SagoApp library: the base scene controller that hands navigation to the scene
// navigator, the home button, and the content descriptor with its layer names. A small working
// replacement written from SoundBox's calls.
using SagoNavigation;
using SagoTouch;
using UnityEngine;
using Touch = SagoTouch.Touch;

namespace SagoApp
{
    public class BaseSceneController : MonoBehaviour
    {
        [SerializeField] protected string m_NextScene;

        /// <summary>
        /// The scene that this one leads to, set with the scene.
        /// </summary>
        public string NextScene
        {
            get { return m_NextScene; }
            set { m_NextScene = value; }
        }

        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
        }

        protected void NavigateToScene(string sceneName, SceneTransition transitionOut, SceneTransition transitionIn)
        {
            SceneNavigator.Instance.NavigateToScene(sceneName, transitionOut, transitionIn);
        }

        /// <summary>
        /// This stand-in shows no loading indicator and unloads no assets.
        /// </summary>
        protected void NavigateToScene(string sceneName, SceneTransition transitionOut, SceneTransition transitionIn, Object loadingIndicator, bool unloadUnusedAssets)
        {
            NavigateToScene(sceneName, transitionOut, transitionIn);
        }
    }

    /// <summary>
    /// A touch that begins and ends on its BoxCollider2D calls Action.
    /// </summary>
    public class HomeButton : MonoBehaviour, IMultiTouchObserver
    {
        [System.NonSerialized] protected Touch m_Touch;

        public System.Action Action { get; set; }

        public void OnTouchesBegan(Touch[] touches)
        {
            foreach (var touch in touches)
            {
                m_Touch = IsOnButton(touch) ? touch : m_Touch;
            }
        }

        public void OnTouchesMoved(Touch[] touches)
        {
        }

        public void OnTouchesEnded(Touch[] touches)
        {
            foreach (var touch in touches)
            {
                if (touch == m_Touch)
                {
                    m_Touch = null;
                    if (IsOnButton(touch) && Action != null)
                    {
                        Action();
                    }
                }
            }
        }

        public void OnTouchesCancelled(Touch[] touches)
        {
            m_Touch = null;
        }

        protected void OnEnable()
        {
            TouchDispatcher.Instance.Add(this, 1);
        }

        protected void OnDisable()
        {
            TouchDispatcher.Instance.Remove(this);
        }

        protected bool IsOnButton(Touch touch)
        {
            return GetComponent<Collider2D>().OverlapPoint(CameraUtils.TouchToWorldPoint(touch, transform));
        }
    }
}

namespace SagoApp.Content
{
    [System.Serializable]
    public class TagManagerInfo
    {
        public string[] Layers;
    }

    public class ContentInfo : ScriptableObject
    {
        public TagManagerInfo TagManager;
    }

    /// <summary>
    /// Layer masks over a content's own layer names: map[i] is the name of layer i.
    /// </summary>
    public static class LayerMask
    {
        public static int GetMask(string[] map, params string[] names)
        {
            int mask = 0;
            foreach (var name in names)
            {
                int layer = NameToLayer(map, name);
                mask |= layer < 0 ? 0 : 1 << layer;
            }
            return mask;
        }

        public static int NameToLayer(string[] map, string name)
        {
            return System.Array.IndexOf(map, name);
        }

        public static string LayerToName(string[] map, int layer)
        {
            return layer >= 0 && layer < map.Length ? map[layer] : "";
        }
    }
}
