// Stand-in for UnityEngine.Animator, RuntimeAnimatorController and AnimatorOverrideController (Unity engine):
// holders only; no animation is played.
namespace UnityEngine
{
    public partial class RuntimeAnimatorController : Object { }

    public partial class AnimatorOverrideController : RuntimeAnimatorController { }

    public partial class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        /// <summary>There is no state machine to take the trigger.</summary>
        public void SetTrigger(string name) { }
    }
}
