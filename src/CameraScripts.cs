using System.Collections;
using UnityEngine;

/// <summary>
/// Camera animations over the map, run by MapDragController: zooming in on a selected cell and
/// flying to a wonder as it is built.
/// </summary>
public class CameraScripts : MonoBehaviour
{
    public static CameraScripts Instance;

    /// <summary>
    /// While set, the player cannot drag the camera.
    /// </summary>
    public static bool CameraMoveLocked;

    private const float ZoomedScale = 2f;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Waits one frame first, so a look at a cell queued just before starts and keeps its target.
    /// </summary>
    public IEnumerator Zoom(float duration, bool zoomIn)
    {
        yield return null;
        yield return MapDragController.Instance.Fly(null, zoomIn ? ZoomedScale : 1f, duration);
    }

    public IEnumerator Zoom(float duration, Transform target)
    {
        return MapDragController.Instance.Fly(target.position, ZoomedScale, duration);
    }
}
