// Stand-in for UnityEngine.LayerMask and SortingLayer (Unity engine): names get numbers.
// Unity's built-in layers keep theirs; another layer name gets the next free user layer (8 and up) on first use,
// as a project's layer list would give it.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial struct LayerMask
    {
        private static readonly List<string> Layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };

        public static int NameToLayer(string layerName)
        {
            lock (Layers)
            {
                int i = Layers.IndexOf(layerName);
                if (i >= 0) return i;
                if (string.IsNullOrEmpty(layerName) || Layers.Count == 32) return -1;
                Layers.Add(layerName);
                return Layers.Count - 1;
            }
        }
    }

    public partial struct SortingLayer
    {
        private static readonly List<string> Names = new List<string> { "Default" };

        /// <summary>"Default" is 0; another name gets its own id on first use.</summary>
        public static int NameToID(string name)
        {
            lock (Names)
            {
                if (!Names.Contains(name)) Names.Add(name);
                return Names.IndexOf(name);
            }
        }
    }
}
