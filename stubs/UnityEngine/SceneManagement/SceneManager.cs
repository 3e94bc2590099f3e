// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager: LoadScene records the scene's name (there
// are no scene files here, so nothing is loaded or unloaded).
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static string loadedScene;

        public static void LoadScene(string sceneName)
        {
            loadedScene = sceneName;
            Debug.Print("[scene] " + sceneName);
        }
    }
}
