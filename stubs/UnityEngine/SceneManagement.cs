// Stand-in for Unity's scene manager (UnityEngine.SceneManagement): scene loads carried out by the host's frame loop.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Host.pendingScene = sceneName;
    }
}
