// Stand-in for UnityEditor.Events.UnityEventTools (Unity editor): the scene's own calls of an event, as the
// inspector sets them.
using UnityEngine.Events;

namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) => unityEvent.PersistentCalls.Add(call);
        public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call) => unityEvent.PersistentCalls.Add(call);
    }
}
