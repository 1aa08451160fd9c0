/*
 * Builds a nine-slice quad in the XY plane on Start from a 4×4 vertex grid whose inner rows and
 * columns sit Border from each edge. Corner and edge cells map fixed texture margins while the
 * centre cell stretches with Width and Height. CreateSlicedMesh is public and assigns a new mesh
 * to the MeshFilter on every call.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class SlicedMesh : MonoBehaviour
{
    public float Border = 0.1f;
    public float Width = 1f;
    public float Height = 1f;
    public float Margin = .4f;

    void Start()
    {
        CreateSlicedMesh();
    }

    public void CreateSlicedMesh()
    {
        Mesh mesh = new Mesh();
        this.GetComponent<MeshFilter>().mesh = mesh;

        // The vertex index is row*4+column, with rows going bottom to top; for example, Width 1
        // and Border 0.1 put the columns at x 0, 0.1, 0.9 and 1.
        mesh.vertices = new Vector3[]
        {
            new Vector3(0f, 0f, 0f),
            new Vector3(Border, 0f, 0f),
            new Vector3(Width - Border, 0f, 0f),
            new Vector3(Width, 0f, 0f),

            new Vector3(0f, Border, 0f),
            new Vector3(Border, Border, 0f),
            new Vector3(Width - Border, Border, 0f),
            new Vector3(Width, Border, 0f),

            new Vector3(0f, Height - Border, 0f),
            new Vector3(Border, Height - Border, 0f),
            new Vector3(Width - Border, Height - Border, 0f),
            new Vector3(Width, Height - Border, 0f),

            new Vector3(0f, Height, 0f),
            new Vector3(Border, Height, 0f),
            new Vector3(Width - Border, Height, 0f),
            new Vector3(Width, Height, 0f)
        };

        // The UVs follow the same grid order, and Margin is the texture fraction given to each
        // border, so Margin 0.4 leaves only the middle 0.2 to stretch across the centre.
        mesh.uv = new Vector2[]
        {
            new Vector2(0f, 0f),
            new Vector2(Margin, 0f),
            new Vector2(1f - Margin, 0f),
            new Vector2(1, 0),

            new Vector2(0,      Margin),
            new Vector2(Margin, Margin),
            new Vector2(1f - Margin, Margin),
            new Vector2(1,      Margin),

            new Vector2(0,      1 - Margin),
            new Vector2(Margin, 1f - Margin),
            new Vector2(1f - Margin, 1f - Margin),
            new Vector2(1,      1f - Margin),

            new Vector2(0,      1f),
            new Vector2(Margin, 1f),
            new Vector2(1 - Margin, 1f),
            new Vector2(1, 1)
        };

        // There are two triangles for each of the nine cells; 0,4,5 runs up then right, which is
        // clockwise seen from −Z, Unity's front-face winding.
        mesh.triangles = new int[]
        {
			0, 4, 5,
			0, 5, 1,

			1, 5, 6,
			1, 6, 2,

			2, 6, 7,
			2, 7, 3,

			4, 8, 9,
			4, 9, 5,

			5, 9, 10,
			5, 10, 6,

			6, 10, 11,
			6, 11, 7,

			8, 12, 13,
			8, 13, 9,

			9, 13, 14,
			9, 14, 10,

			10, 14, 15,
			10, 15, 11
        };

        mesh.RecalculateBounds();
    }
}
