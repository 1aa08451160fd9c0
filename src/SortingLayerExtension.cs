/*
 * In Awake, the serialized sorting layer and order are applied to the MeshRenderer, in edit mode
 * too because of ExecuteInEditMode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SortingLayerExtension : MonoBehaviour
{
    public int SortingOrder;

    public string SortingLayerName = "OnFOW";

    void Awake()
    {
        var renderer = gameObject.GetComponent<MeshRenderer>();
        renderer.sortingLayerName = SortingLayerName;
        renderer.sortingOrder = SortingOrder;
    }
}
