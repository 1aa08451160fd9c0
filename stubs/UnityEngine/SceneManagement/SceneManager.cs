// Stand-in for UnityEngine.SceneManagement.SceneManager (Unity engine): a scene is built by the function
// registered with EngineLoop.RegisterScene. A load is carried out at the start of a later frame; the
// AsyncOperation stays at progress 0.9 while allowSceneActivation is false. Single mode first destroys the
// objects of the loaded scenes but those kept by DontDestroyOnLoad.
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static int sceneCount => EngineLoop.scenes.Count;

        public static Scene GetSceneAt(int index) => new Scene(EngineLoop.scenes[index]);

        public static Scene GetActiveScene() => new Scene(EngineLoop.activeScene);

        public static void LoadScene(string sceneName) => EngineLoop.QueueLoad(sceneName, LoadSceneMode.Single, true);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
            => EngineLoop.QueueLoad(sceneName, mode, false);

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var s = EngineLoop.scenes.FirstOrDefault(x => x.name == sceneName);
            if (s == null) return null;
            EngineLoop.Unload(s);
            return new AsyncOperation().Done();
        }
    }
}
