// Stand-in for the Unity engine's scene loading (UnityEngine.SceneManagement) and the UI namespace
// (UnityEngine.UI), which SoundBox only names. A plain stand-in of what SoundBox calls.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Destroys the loaded scene's objects but those kept through loads, builds the named scene
        /// with the builder the host registered, then wakes it as a whole.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            Host.LoadScene(sceneName);
        }
    }
}

namespace UnityEngine.UI
{
}
