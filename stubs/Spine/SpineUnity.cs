// Stand-in for the Spine runtime for Unity (Spine.Unity): skeleton components the game culls and caches; nothing is drawn.
using UnityEngine;

namespace Spine.Unity
{
    public partial class SkeletonAnimation : MonoBehaviour { }

    public partial class SkeletonGraphic : MonoBehaviour { }

    public partial class SkeletonDataAsset : ScriptableObject { }

    public partial class SkeletonAnimator : MonoBehaviour
    {
        public partial class MecanimTranslator
        {
            public enum MixMode { }
        }
    }

    public partial class SkeletonUtilityBone : MonoBehaviour
    {
        public enum Mode { }
    }
}

namespace Spine.Unity.Examples
{
    public enum SpineBeginnerBodyState { }
}
