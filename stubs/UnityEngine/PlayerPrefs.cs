// Stand-in for UnityEngine.PlayerPrefs (Unity engine): the preferences live in one JSON file,
// PlayerPrefs.json under Application.persistentDataPath; Save() writes it, a new run reads it.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, string> Strings = new Dictionary<string, string>();
            public Dictionary<string, int> Ints = new Dictionary<string, int>();
            public Dictionary<string, float> Floats = new Dictionary<string, float>();
        }

        private static Store _store;
        private static string _loadedFrom;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Store Data
        {
            get
            {
                // The folder may be pointed elsewhere between runs (tests), so the file is re-read then.
                if (_store == null || _loadedFrom != FilePath)
                {
                    _loadedFrom = FilePath;
                    _store = File.Exists(_loadedFrom)
                        ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(_loadedFrom)) ?? new Store()
                        : new Store();
                }
                return _store;
            }
        }

        private static void RemoveKey(string key)
        {
            Data.Strings.Remove(key);
            Data.Ints.Remove(key);
            Data.Floats.Remove(key);
        }

        public static void SetString(string key, string value) { RemoveKey(key); Data.Strings[key] = value; }
        public static void SetInt(string key, int value) { RemoveKey(key); Data.Ints[key] = value; }
        public static void SetFloat(string key, float value) { RemoveKey(key); Data.Floats[key] = value; }

        public static string GetString(string key, string defaultValue = "")
            => Data.Strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static int GetInt(string key, int defaultValue = 0)
            => Data.Ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f)
            => Data.Floats.TryGetValue(key, out var v) ? v : defaultValue;

        public static bool HasKey(string key)
            => Data.Strings.ContainsKey(key) || Data.Ints.ContainsKey(key) || Data.Floats.ContainsKey(key);

        public static void DeleteKey(string key) => RemoveKey(key);

        /// <summary>
        /// Only this writes the file; Unity also writes the preferences when the application quits.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data, Formatting.Indented));
        }
    }
}
