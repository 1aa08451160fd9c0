// Stand-in for UnityEngine.Resources (Unity engine): assets under the folder Resources next to the game's
// code, found by path without extension. A TextAsset holds the file; a ScriptableObject is read from its
// JSON; a prefab is made by the builder registered with EngineLoop.RegisterPrefab, else it is an empty
// GameObject; sprites, textures and audio clips are blank placeholders. Loaded assets are kept until unloaded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Load caches each asset by path and type: a component comes from the GameObject at that path,
    /// text and ScriptableObject assets come from files, and other types are created blank.
    /// </summary>
    public static class Resources
    {
        private static readonly Dictionary<(string, Type), Object> _loaded = new Dictionary<(string, Type), Object>();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type)
        {
            path = path.Replace('\\', '/');
            if (_loaded.TryGetValue((path, type), out var asset) && asset) return asset;
            if (typeof(Component).IsAssignableFrom(type)) asset = ((GameObject)Load(path, typeof(GameObject))).GetComponent(type);
            else if (type == typeof(GameObject)) asset = Prefab(path);
            else if (typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAssignableFrom(typeof(TextAsset)))
            {
                var dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
                var file = Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(f =>
                    Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path) && !f.EndsWith(".meta")) : null;
                if (file == null) return null;
                if (type.IsAssignableFrom(typeof(TextAsset))) asset = new TextAsset(File.ReadAllBytes(file));
                else JsonConvert.PopulateObject(File.ReadAllText(file), asset = (Object)Activator.CreateInstance(type, true));
            }
            else asset = (Object)Activator.CreateInstance(type, true);
            if (asset == null) return null;
            if (!(asset is Component)) asset.name = Path.GetFileName(path);
            return _loaded[(path, type)] = asset;
        }

        private static GameObject Prefab(string path)
        {
            EngineLoop.assetDepth++;
            try
            {
                // An unknown prefab path gives an empty GameObject here, where Unity returns null.
                return EngineLoop.prefabBuilders.TryGetValue(path, out var build) ? build() : new GameObject(Path.GetFileName(path));
            }
            finally { EngineLoop.assetDepth--; }
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            var request = new ResourceRequest { asset = Load<T>(path) };
            request.Done();
            return request;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var key in _loaded.Where(p => p.Value == assetToUnload).Select(p => p.Key).ToList()) _loaded.Remove(key);
        }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation().Done();

        public static T[] FindObjectsOfTypeAll<T>() where T : Object => FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray();

        public static Object[] FindObjectsOfTypeAll(Type type) => EngineLoop.all.Where(g => !g.destroyed)
            .SelectMany(g => g.components.Prepend<Object>(g)).Concat(_loaded.Values).Where(type.IsInstanceOfType).Distinct().ToArray();
    }
}
