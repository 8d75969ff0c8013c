// Stand-in for Unity's SceneManager (loads a scene the host registered at the end of the frame; not Unity's code).
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Host.QueueSceneLoad(sceneName);
        }
    }
}
