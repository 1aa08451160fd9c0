// Stand-in for Spine.Unity.SkeletonGraphic's starting animation and skin (Spine runtime for Unity): they are held; Initialize draws nothing.
namespace Spine.Unity
{
    public partial class SkeletonGraphic
    {
        public string startingAnimation = "";
        public string initialSkinName = "default";

        public void Initialize(bool overwrite) { }
    }
}
