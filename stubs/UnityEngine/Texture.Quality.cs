// Stand-in for UnityEngine.Texture.SetGlobalAnisotropicFilteringLimits (Unity engine): a quality setting; nothing is drawn.
namespace UnityEngine
{
    public partial class Texture
    {
        public static void SetGlobalAnisotropicFilteringLimits(int forcedMin, int globalMax) { }
    }
}
