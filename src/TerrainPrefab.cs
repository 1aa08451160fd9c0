using UnityEngine;

/// <summary>
/// The root of a map's terrain: the terrain itself, the camera that looks at it, the top-down
/// camera the cells are laid out by, and the culler of the cells' workers.
/// </summary>
public class TerrainPrefab : MonoBehaviour
{
    public Terrain terrain;
    public Camera camera;
    public Camera renderCamera;
    public Worker2DCuller Worker2DCuller;
}
