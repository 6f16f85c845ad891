// Stand-in for UnityEngine.SceneManagement.SceneManager: scenes are built by Stubs.Runtime from
// Assets/Scenes/<name>.layout; the switch happens at the end of a frame, as in Unity.
using Stubs;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Runtime.RequestScene(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Runtime.RequestSceneAsync(sceneName);
        }
    }
}
