// Stand-in for UnityEngine.SceneManagement: loading a scene clears the scene's objects (all but the
// DontDestroyOnLoad ones) at the end of the frame and asks the Player to build that scene.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }
    }
}
