// Stand-in for the SagoNavigation library: fade transitions and the scene navigator, made on first
// use and kept, that runs the out transition, loads the scene, then runs the in transition. A small
// working replacement written from SoundBox's calls.
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SagoNavigation
{
    public abstract class SceneTransition : MonoBehaviour
    {
        public enum Directions
        {
            In,
            Out
        }

        public float Duration { get; set; }

        public Directions Direction { get; set; }

        public abstract IEnumerator Run();
    }

    /// <summary>
    /// Alpha goes from 0 to 1 (In) or from 1 to 0 (Out) over Duration.
    /// </summary>
    public class FadeTransition : SceneTransition
    {
        public float Alpha { get; protected set; }

        public static FadeTransition Create()
        {
            var gameObject = new GameObject("FadeTransition");
            DontDestroyOnLoad(gameObject);
            return gameObject.AddComponent<FadeTransition>();
        }

        public override IEnumerator Run()
        {
            for (float elapsed = 0f; elapsed < Duration; elapsed += Time.deltaTime)
            {
                Alpha = Direction == Directions.In ? elapsed / Duration : 1f - elapsed / Duration;
                yield return null;
            }
            Alpha = Direction == Directions.In ? 1f : 0f;
        }
    }

    public class SceneNavigator : MonoBehaviour
    {
        protected static SceneNavigator s_Instance;

        public static SceneNavigator Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    var gameObject = new GameObject("SceneNavigator");
                    DontDestroyOnLoad(gameObject);
                    s_Instance = gameObject.AddComponent<SceneNavigator>();
                    s_Instance.IsReady = true;
                }
                return s_Instance;
            }
        }

        /// <summary>
        /// True while no navigation runs.
        /// </summary>
        public bool IsReady { get; protected set; }

        public void NavigateToScene(string sceneName, SceneTransition transitionOut, SceneTransition transitionIn)
        {
            IsReady = false;
            StartCoroutine(Navigate(sceneName, transitionOut, transitionIn));
        }

        protected IEnumerator Navigate(string sceneName, SceneTransition transitionOut, SceneTransition transitionIn)
        {
            var fade = transitionOut.Run();
            while (fade.MoveNext())
            {
                yield return fade.Current;
            }
            SceneManager.LoadScene(sceneName);
            fade = transitionIn.Run();
            while (fade.MoveNext())
            {
                yield return fade.Current;
            }
            Destroy(transitionOut.gameObject);
            Destroy(transitionIn.gameObject);
            IsReady = true;
        }
    }
}
