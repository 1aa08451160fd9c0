// Stand-in for the Unity engine's player loop (Unity engine): the start registers its scene and prefab
// builders and calls Run() (or RunFrame() once per frame). Messages go by reflection, also to private
// methods: Awake and OnEnable when an object enters an active scene hierarchy, then each frame Start (once),
// Update, coroutines, LateUpdate, end-of-frame destroys and coroutines; OnDisable and OnDestroy on the way out.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(Object obj, float at)> pendingDestroys = new List<(Object, float)>();
        internal static readonly List<SceneData> scenes = new List<SceneData>();
        internal static readonly SceneData ddolScene = new SceneData("DontDestroyOnLoad");
        internal static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        internal static readonly List<(AsyncOperation op, string name, LoadSceneMode mode)> sceneLoads = new List<(AsyncOperation, string, LoadSceneMode)>();
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        internal static SceneData activeScene, building;
        internal static int assetDepth;
        internal static bool quitRequested;
        private static double _time;

        public static bool HasQuit { get; private set; }

        /// <summary>Registers the function that creates the objects of the scene of this name.</summary>
        public static void RegisterScene(string name, Action build) => sceneBuilders[name] = build;

        /// <summary>Registers the function that creates the prefab that Resources.Load finds under this path.</summary>
        public static void RegisterPrefab(string path, Func<GameObject> build) => prefabBuilders[path] = build;

        /// <summary>Runs frames until Application.Quit.</summary>
        public static void Run()
        {
            while (!HasQuit) RunFrame();
        }

        public static void RunFrame()
        {
            Time.deltaTime = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
            if (++Time.frameCount > 1) Time.time = (float)(_time += Time.deltaTime);
            Input.NextFrame();
            ProcessSceneLoads();
            Each("Start", c => c.live && !c.started, c => c.started = true);
            Each("Update", c => c.live && c.started);
            Resume(false);
            Each("LateUpdate", c => c.live && c.started);
            ProcessDestroys();
            Resume(true);
            ProcessDestroys();
            coroutines.RemoveAll(c => c.done || !c.owner);
            if (quitRequested && !HasQuit)
            {
                HasQuit = true;
                Each("OnApplicationQuit", c => c.live);
                PlayerPrefs.Save();
            }
        }

        internal static SceneData NewObjectScene()
        {
            if (assetDepth > 0) return null;
            if (building != null) return building;
            if (activeScene == null) scenes.Add(activeScene = new SceneData("Untitled"));
            return activeScene;
        }

        internal static IEnumerable<GameObject> SceneObjects(bool activeOnly)
            => all.Where(g => !g.destroyed && g.scene != null && (!activeOnly || g.activeInHierarchy)).ToArray();

        private static void Each(string message, Func<Component, bool> when, Action<Component> before = null)
        {
            foreach (var g in all.ToArray())
            {
                if (g.scene == null || g.scene.suspended) continue;
                foreach (var c in g.components.ToArray())
                    if (when(c)) { before?.Invoke(c); Send(c, message); }
            }
        }

        private static void Resume(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
                if (c.Ready(endOfFrame)) c.Step();
        }

        internal static void Send(Component c, string message)
        {
            var key = (c.GetType(), message);
            if (!_methods.TryGetValue(key, out var m))
            {
                for (var t = c.GetType(); m == null && t != null; t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                _methods[key] = m;
            }
            if (m == null) return;
            try
            {
                if (m.Invoke(c, null) is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        // Brings the messages of the object and its children up to date with their state: Awake when first
        // in an active scene hierarchy, OnEnable/OnDisable when that and the component's enabled change.
        internal static void Refresh(GameObject go)
        {
            foreach (var g in GameObject.Descendants(go).ToArray())
                foreach (var c in g.components.ToArray())
                {
                    bool inWorld() => !c.destroyed && c.go == g && g.scene != null && !g.scene.suspended && g.activeInHierarchy;
                    if (inWorld() && !c.awoken) { c.awoken = true; Send(c, "Awake"); }
                    bool on = inWorld() && (!(c is Behaviour b) || b.enabled);
                    if (on != c.live) { c.live = on; Send(c, on ? "OnEnable" : "OnDisable"); }
                    if (!g.activeInHierarchy) coroutines.ForEach(r => { if (r.owner == c) r.done = true; });
                }
        }

        private static void ProcessDestroys()
        {
            var due = pendingDestroys.Where(p => p.at <= Time.time).ToList();
            pendingDestroys.RemoveAll(due.Contains);
            foreach (var p in due) DestroyNow(p.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is Transform) return;
            if (!(obj is GameObject go))
            {
                if (obj is Component c) Kill(new[] { c }, () => c.go.components.Remove(c));
                else obj.destroyed = true;
                return;
            }
            var gos = GameObject.Descendants(go).ToArray();
            foreach (var g in gos) g.dying = true;
            Kill(gos.SelectMany(g => g.components).ToArray(), () =>
            {
                go.transform._parent?.children.Remove(go.transform);
                foreach (var g in gos) { g.destroyed = true; all.Remove(g); }
            });
        }

        private static void Kill(Component[] cs, Action unlink)
        {
            foreach (var c in cs)
                if (c.live) { c.live = false; Send(c, "OnDisable"); }
            foreach (var c in cs)
                if (c.awoken) Send(c, "OnDestroy");
            unlink();
            foreach (var c in cs) c.destroyed = true;
        }

        internal static AsyncOperation QueueLoad(string name, LoadSceneMode mode, bool sync)
        {
            if (!sceneBuilders.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation { progress = sync ? 0.9f : 0f };
            sceneLoads.Add((op, name, mode));
            return op;
        }

        private static void ProcessSceneLoads()
        {
            foreach (var l in sceneLoads.ToArray())
            {
                if (l.op.progress < 0.9f) { l.op.progress = 0.9f; break; }
                if (!l.op.allowSceneActivation) break;
                sceneLoads.RemoveAt(0);
                if (l.mode == LoadSceneMode.Single) scenes.ToList().ForEach(Unload);
                var s = new SceneData(l.name) { suspended = true };
                scenes.Add(s);
                if (l.mode == LoadSceneMode.Single) activeScene = s;
                var outer = building;
                building = s;
                try { sceneBuilders[l.name](); }
                finally { building = outer; s.suspended = false; }
                foreach (var root in s.Roots()) Refresh(root);
                l.op.Done();
            }
        }

        internal static void Unload(SceneData s)
        {
            foreach (var root in s.Roots()) DestroyNow(root);
            scenes.Remove(s);
            if (activeScene == s) activeScene = scenes.LastOrDefault();
        }
    }
}
