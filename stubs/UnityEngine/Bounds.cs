// Stand-in for UnityEngine.Bounds (Unity engine): an axis-aligned box from its centre and size.
using System;
using Newtonsoft.Json;

namespace UnityEngine
{
    [Serializable, JsonObject(MemberSerialization.Fields)]
    public partial struct Bounds
    {
        public Vector3 center, size;

        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }

        public bool Contains(Vector3 p) =>
            Math.Abs(p.x - center.x) <= size.x / 2f && Math.Abs(p.y - center.y) <= size.y / 2f && Math.Abs(p.z - center.z) <= size.z / 2f;
    }
}
