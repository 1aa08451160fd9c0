// Stand-in for UnityEngine.EventSystems.UIBehaviour (Unity UI): base of the UI components.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;

        // True once the object is destroyed (the engine object compares equal to null then).
        public bool IsDestroyed() => this == null;
    }
}
