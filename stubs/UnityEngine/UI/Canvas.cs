// Stand-in for UnityEngine.Canvas, CanvasGroup, RectTransformUtility and SortingLayer.IDToName (Unity engine) and for
// UnityEngine.UI.CanvasScaler, GraphicRaycaster and Outline (Unity UI). Nothing is drawn; a screen
// point is tested against the screen bounds of a rect's world corners (without a camera, world
// and screen coordinates are the same).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName
        {
            get => SortingLayer.IDToName(sortingLayerID);
            set => sortingLayerID = SortingLayer.NameToID(value);
        }
        public bool overrideSorting { get; set; }
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1;
    }

    public partial struct SortingLayer
    {
        public static string IDToName(int id)
        {
            lock (Names) return id >= 0 && id < Names.Count ? Names[id] : null;
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) =>
            cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            var corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            var screen = corners.Select(c => WorldToScreenPoint(cam, c)).ToList();
            return screenPoint.x >= screen.Min(p => p.x) && screenPoint.x <= screen.Max(p => p.x)
                && screenPoint.y >= screen.Min(p => p.y) && screenPoint.y <= screen.Max(p => p.y);
        }
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        private float _scaleFactor = 1;

        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);

        // The canvas on the same object takes the scale.
        public float scaleFactor
        {
            get => _scaleFactor;
            set
            {
                _scaleFactor = value;
                var canvas = GetComponent<Canvas>();
                if (canvas != null) canvas.scaleFactor = value;
            }
        }
    }

    public class GraphicRaycaster : UIBehaviour
    {
        // Every active raycast target under the canvas that contains the pointer, topmost first.
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var canvas = GetComponent<Canvas>();
            var cam = canvas != null ? canvas.worldCamera : null;
            foreach (var graphic in GetComponentsInChildren<Graphic>().Reverse())
                if (graphic.raycastTarget && graphic.IsActive()
                    && RectTransformUtility.RectangleContainsScreenPoint(graphic.rectTransform, eventData.position, cam))
                    resultAppendList.Add(new RaycastResult { gameObject = graphic.gameObject });
        }
    }

    public class Outline : UIBehaviour { }
}
