// Stand-in for UnityEngine.Material and Shader (Unity engine): a material holds the values set on it; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Material : Object
    {
        private readonly Dictionary<string, int> _ints = new Dictionary<string, int>();
        private readonly Dictionary<string, string> _tags = new Dictionary<string, string>();
        private readonly HashSet<string> _keywords = new HashSet<string>();

        private Material() { } // for the engine's placeholder assets

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            renderQueue = source.renderQueue;
            _ints = new Dictionary<string, int>(source._ints);
            _tags = new Dictionary<string, string>(source._tags);
            _keywords = new HashSet<string>(source._keywords);
        }

        public Color color { get; set; } = Color.white;
        /// <summary>-1: the shader's own queue.</summary>
        public int renderQueue { get; set; } = -1;

        public void SetInt(string name, int value) => _ints[name] = value;
        public void SetOverrideTag(string tag, string val) => _tags[tag] = val;
        public void EnableKeyword(string keyword) => _keywords.Add(keyword);
        public void DisableKeyword(string keyword) => _keywords.Remove(keyword);
    }

    public sealed partial class Shader : Object
    {
        private static readonly List<string> Properties = new List<string>();

        /// <summary>Each property name gets its own id on first use.</summary>
        public static int PropertyToID(string name)
        {
            lock (Properties)
            {
                if (!Properties.Contains(name)) Properties.Add(name);
                return Properties.IndexOf(name);
            }
        }
    }
}
