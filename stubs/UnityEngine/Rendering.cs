// Stand-in for UnityEngine.Rendering.BlendMode and RenderQueue, and the UnityEngine.Video namespace (Unity engine).
namespace UnityEngine.Rendering
{
    public enum BlendMode { Zero = 0, One = 1, SrcAlpha = 5, OneMinusSrcAlpha = 10 }
    public enum RenderQueue { AlphaTest = 2450, Transparent = 3000 }
}

namespace UnityEngine.Video
{
    /// <summary>src imports the namespace only; nothing is played.</summary>
    public sealed partial class VideoPlayer : Behaviour { }
}
