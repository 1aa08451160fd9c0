using UnityEngine;

/// <summary>
/// The cloud remover meshes, one per cell, named by the cell id ("_r" after it for river cells).
/// </summary>
public class FogRemoversLinker : MonoBehaviour
{
    public Mesh[] Meshes = new Mesh[0];
}
