// Stand-in for UnityEngine.RectTransform (Unity engine): the transform of every GameObject here.
// anchoredPosition is the local x/y; the size is sizeDelta plus the parent's size between the anchors.
namespace UnityEngine
{
    public partial class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Rect rect
        {
            get
            {
                var p = _parent is RectTransform r ? r.rect.size : Vector2.zero;
                var size = sizeDelta + Vector2.Scale(anchorMax - anchorMin, p);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var stretch = Vector2.Scale(anchorMax - anchorMin, _parent is RectTransform r ? r.rect.size : Vector2.zero);
            if (axis == Axis.Horizontal) sizeDelta.x = size - stretch.x; else sizeDelta.y = size - stretch.y;
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            var r = rect;
            float x0 = r.x, y0 = r.y, x1 = r.x + r.width, y1 = r.y + r.height;
            corners[0] = TransformPoint(new Vector3(x0, y0, 0));
            corners[1] = TransformPoint(new Vector3(x0, y1, 0));
            corners[2] = TransformPoint(new Vector3(x1, y1, 0));
            corners[3] = TransformPoint(new Vector3(x1, y0, 0));
        }
    }
}
