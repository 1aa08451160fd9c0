// Stand-in for UnityEngine.SceneManagement.Scene (Unity engine): a handle to a loaded scene.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly SceneData _data;

        internal Scene(SceneData data) { _data = data; }

        public string name => _data?.name;

        public GameObject[] GetRootGameObjects() => _data == null ? new GameObject[0] : _data.Roots().ToArray();
    }

    internal sealed class SceneData
    {
        public readonly string name;
        public bool suspended;

        public SceneData(string name) { this.name = name; }

        public IEnumerable<GameObject> Roots()
            => EngineLoop.all.Where(g => !g.destroyed && g.ownScene == this && g.transform.parent == null).ToArray();
    }
}
