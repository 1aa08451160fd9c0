// Stand-in for UnityEngine.Collider, TerrainCollider, BoxCollider2D and PolygonCollider2D (Unity engine): shapes held
// as set; there is no physics.
namespace UnityEngine
{
    public partial class Collider : Component { }

    public partial class TerrainCollider : Collider
    {
        public TerrainData terrainData { get; set; }
    }

    public partial class BoxCollider2D : Behaviour
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        /// <summary>The box in world space: centred on the object, scaled by it.</summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.Scale(size, transform.lossyScale));
    }

    public partial class PolygonCollider2D : Behaviour
    {
        public Vector2[] points { get; set; } = new Vector2[0];
    }
}
