// Stand-in for UnityEngine.Mesh and MeshFilter (Unity engine): the mesh holds its arrays; nothing is drawn.
namespace UnityEngine
{
    public sealed partial class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];

        public void RecalculateBounds() { }
    }

    public partial class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }
}
