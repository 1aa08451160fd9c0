// Stand-in for UnityEditor.Events.UnityEventTools (Unity editor): the scene's own calls of an event, as the
// inspector sets them.
using UnityEngine.Events;

namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) => unityEvent.PersistentCalls.Add(call);
    }
}
