using System;
using UnityEngine;

/// <summary>
/// The prefabs of the map objects, found by the object's id, which is the prefab's name.
/// </summary>
public class MapObjectLinker : MonoBehaviour
{
    public GameObject[] Prefabs = new GameObject[0];

    /// <summary>
    /// Null when no prefab has that name.
    /// </summary>
    public GameObject FindByName(string objectName)
    {
        return Array.Find(Prefabs, p => p != null && p.name == objectName);
    }
}
