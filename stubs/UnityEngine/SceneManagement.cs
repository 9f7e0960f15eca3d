// Stand-in for UnityEngine.SceneManagement (Unity is not on this machine): scenes are the host's registered builders.
using System.Linq;
using UnityEngine.Host;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly string sceneName;
        internal Scene(string name) { sceneName = name; }
        public string name { get { return sceneName; } }
        public int buildIndex { get { return Engine.SceneIndex(sceneName); } }
        public bool isLoaded { get { return sceneName != null && sceneName == Engine.activeScene; } }
        public bool IsValid() { return sceneName != null && buildIndex >= 0; }
        public GameObject[] GetRootGameObjects() { return Engine.objects.Where(g => g.transform.parent == null && !g.dontDestroyOnLoad && !g.isAsset && !g.destroyed).ToArray(); }
        public static bool operator ==(Scene a, Scene b) { return a.sceneName == b.sceneName; }
        public static bool operator !=(Scene a, Scene b) { return a.sceneName != b.sceneName; }
        public override bool Equals(object o) { return o is Scene s && s == this; }
        public override int GetHashCode() { return sceneName == null ? 0 : sceneName.GetHashCode(); }
    }

    public static class SceneManager
    {
        public static int sceneCount { get { return 1; } }
        public static int sceneCountInBuildSettings { get { return Engine.SceneCount; } }
        public static Scene GetActiveScene() { return new Scene(Engine.activeScene); }
        public static Scene GetSceneByName(string name) { return new Scene(Engine.SceneIndex(name) >= 0 ? name : null); }
        /// <summary>
        /// Only reports whether the scene is loaded; Unity also makes it the active scene.
        /// </summary>
        public static bool SetActiveScene(Scene scene) { return scene.isLoaded; }

        /// Like Unity, the load happens at the end of the current (or next) frame.
        public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }
        /// <summary>
        /// The mode is ignored here, unlike Unity, where Additive keeps the loaded scenes.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadScene(sceneName); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(Engine.SceneName(sceneBuildIndex) ?? ("#" + sceneBuildIndex)); }
    }
}
