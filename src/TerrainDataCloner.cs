using UnityEngine;

/// <summary>
/// Terrain edits at run time must not reach the terrain asset, so they go to a copy.
/// </summary>
public static class TerrainDataCloner
{
    public static TerrainData Clone(TerrainData source)
    {
        return Object.Instantiate(source);
    }
}
