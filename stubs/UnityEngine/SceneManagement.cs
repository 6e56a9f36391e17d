// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes are builders the host
// registered; a load swaps the scene at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name) { this.name = name; }
        public string name { get; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            if (Known(sceneName)) World.RequestScene(sceneName, null);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!Known(sceneName)) return null;
            var op = new AsyncOperation();
            World.RequestScene(sceneName, op);
            return op;
        }

        public static Scene GetSceneAt(int index) { return new Scene(World.sceneName); }

        static bool Known(string sceneName)
        {
            if (World.scenes.ContainsKey(sceneName)) return true;
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
            return false;
        }
    }
}
