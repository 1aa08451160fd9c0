using UnityEngine;

/// <summary>
/// A camera under the terrain camera that draws the cells over the terrain: it takes on the
/// parent camera's field of view and size every frame, so zooming moves both alike.
/// </summary>
public class CopyCamera : MonoBehaviour
{
    private Camera _camera;
    private Camera _source;

    private void Awake()
    {
        _camera = GetComponent<Camera>();
        _source = transform.parent.GetComponentInParent<Camera>();
    }

    private void LateUpdate()
    {
        _camera.fieldOfView = _source.fieldOfView;
        _camera.orthographicSize = _source.orthographicSize;
    }
}
