// Stand-in for UnityEngine.Events (Unity engine): UnityAction delegates and UnityEvent, a list of
// listeners that Invoke calls in the order they were added, after the persistent ones set in the scene
// (which RemoveAllListeners keeps).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> Listeners = new List<Delegate>();
        internal readonly List<Delegate> PersistentCalls = new List<Delegate>();

        public void RemoveAllListeners() => Listeners.Clear();

        // A copy, so a listener may add or remove listeners while the event runs.
        protected Delegate[] Calls => PersistentCalls.Concat(Listeners).ToArray();
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Listeners.Add(call);
        public void RemoveListener(UnityAction call) => Listeners.RemoveAll(d => d.Equals(call));

        public void Invoke()
        {
            foreach (UnityAction call in Calls) call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => Listeners.RemoveAll(d => d.Equals(call));

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls) call(arg0);
        }
    }
}
