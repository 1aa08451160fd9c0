// Stand-in for UnityEngine.Object (Unity engine): base of every engine object; name, == null after
// Destroy, Destroy (end of frame) / DestroyImmediate, DontDestroyOnLoad, Instantiate, FindObject(s)OfType.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Object
    {
        private static int _nextId;
        [NonSerialized] private readonly int _id = ++_nextId;
        private string _name = "";
        [NonSerialized] internal bool destroyed;

        public string name
        {
            get => this is Component c ? c.gameObject._name : _name;
            set { if (this is Component c) c.gameObject._name = value; else _name = value; }
        }

        public int GetInstanceID() => _id;

        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = !a, bn = !b;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object o) => o is Object u ? this == u : o == null && !this;

        public override int GetHashCode() => _id;

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (obj) EngineLoop.pendingDestroys.Add((obj, Time.time + t));
        }

        public static void DestroyImmediate(Object obj) => EngineLoop.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // Moves the root of any object given; Unity does so only for a root object or its
            // components and warns otherwise.
            if (go) go.transform.root.gameObject.ownScene = EngineLoop.ddolScene;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);

        public static Object Instantiate(Object original) => Instantiate(original, null);

        public static Object Instantiate(Object original, Transform parent)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            return Cloner.Clone(original, parent);
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();

        /// <summary>
        /// Only components are searched, so GameObject as the type finds nothing; Unity's search
        /// returns game objects too.
        /// </summary>
        public static Object[] FindObjectsOfType(Type type) => EngineLoop.SceneObjects(true)
            .SelectMany(g => g.components).Where(type.IsInstanceOfType).ToArray();
    }
}
