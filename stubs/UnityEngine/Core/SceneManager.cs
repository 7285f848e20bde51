// Stand-in for UnityEngine.SceneManagement (Unity engine API), written for this port: scenes are built from
// layouts.txt; LoadScene is applied at the end of the frame.
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly string sceneName;

        internal Scene(string name) { sceneName = name; }

        public string name => sceneName;
        public int buildIndex => Layouts.SceneIndex(sceneName);
        public bool IsValid() { return sceneName != null; }
        public bool isLoaded => sceneName == Engine.activeScene || sceneName == Engine.DontDestroyScene;

        /// <summary>
        /// Filters live objects by scene name with no loaded check; Unity throws an
        /// ArgumentException for a scene that is not loaded.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            string n = sceneName;
            return Engine.objects.Where(g => g.tr.parentT == null && g.sceneName == n).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.sceneName == b.sceneName; }
        public static bool operator !=(Scene a, Scene b) { return a.sceneName != b.sceneName; }
        public override bool Equals(object o) { return o is Scene s && s.sceneName == sceneName; }
        public override int GetHashCode() { return sceneName == null ? 0 : sceneName.GetHashCode(); }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene(Engine.activeScene); }

        public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }
    }
}
