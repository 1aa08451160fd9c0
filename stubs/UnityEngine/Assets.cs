// Stand-in for UnityEngine.Sprite and AudioClip (Unity engine): named placeholders;
// nothing is drawn or played.
namespace UnityEngine
{
    public partial class Sprite : Object
    {
        public Rect rect { get; }

        public Bounds bounds { get; }
    }

    public partial class AudioClip : Object { }
}
