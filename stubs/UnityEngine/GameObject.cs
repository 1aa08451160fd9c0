// Stand-in for UnityEngine.GameObject (Unity engine): holds its components (a RectTransform first),
// active state, tag and layer, and belongs to a scene (none while it is a prefab or other asset).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public partial class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        [NonSerialized] internal bool dying;
        [NonSerialized] internal SceneData ownScene;

        // The scene of the root object; null while the object is a prefab or other asset.
        internal SceneData scene => transform._parent == null ? ownScene : transform.root.gameObject.ownScene;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            ownScene = EngineLoop.NewObjectScene();
            EngineLoop.all.Add(this);
            Attach(new RectTransform());
        }

        // A bare object for Instantiate: no transform and no messages until the copy is complete.
        internal GameObject(SceneData scene) { ownScene = scene; EngineLoop.all.Add(this); }

        public Transform transform => (Transform)components[0];

        public bool activeSelf => active;

        public bool activeInHierarchy => active && !dying && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            EngineLoop.Refresh(this);
        }

        internal Component Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            var c = (T)Attach(Activator.CreateInstance<T>());
            EngineLoop.Refresh(this);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        // As in Unity, an object counts as active here when it and its parents up to this one are active.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Descendants(this)
            .Where(g => includeInactive || ActiveUpTo(g, this)).SelectMany(g => g.components.OfType<T>()).ToArray();

        private static bool ActiveUpTo(GameObject g, GameObject root) => g.active && !g.dying && (g == root || ActiveUpTo(g.transform.parent.gameObject, root));

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent<T>() is T c && c != null) return c;
            return default;
        }

        internal static IEnumerable<GameObject> Descendants(GameObject go)
            => new[] { go }.Concat(go.transform.children.SelectMany(c => Descendants(c.gameObject)));

        public static GameObject Find(string name)
        {
            var path = name.Split('/');
            bool rooted = name.StartsWith("/");
            foreach (var g in EngineLoop.SceneObjects(true))
            {
                var t = g.transform;
                int i = path.Length - 1;
                while (i >= 0 && t != null && t.name == path[i] && (i > 0 || !rooted)) { t = t.parent; i--; }
                if (i < 0 || (rooted && i == 0 && t == null)) return g;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        public static GameObject[] FindGameObjectsWithTag(string tag)
            => EngineLoop.SceneObjects(true).Where(g => g.tag == tag).ToArray();
    }
}
