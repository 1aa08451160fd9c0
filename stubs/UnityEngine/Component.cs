// Stand-in for UnityEngine.Component (Unity engine): a part of a GameObject; lookups go to its GameObject.
using System;

namespace UnityEngine
{
    public partial class Component : Object
    {
        [NonSerialized] internal GameObject go;
        // Engine state of the messages: Awake sent, OnEnable sent (and not yet OnDisable), Start sent.
        [NonSerialized] internal bool awoken, live, started;

        public GameObject gameObject => go;

        public Transform transform => go.transform;

        public bool CompareTag(string tag) => go.tag == tag;

        public T GetComponent<T>() => go.GetComponent<T>();

        public Component GetComponent(Type type) => go.GetComponent(type);

        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }
}
