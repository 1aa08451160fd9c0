// Stand-in for UnityEngine.UI.LayoutGroup, the layout groups and LayoutElement (Unity UI): they
// hold their settings; no layout pass runs, so the layout methods do nothing unless overridden.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        public TextAnchor childAlignment { get; set; }

        protected RectTransform rectTransform => (RectTransform)transform;

        public virtual void CalculateLayoutInputVertical() { }
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }

        // No layout pass runs to read the totals.
        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis) { }

        // Places the child at pos from the parent's left (axis 0) or top (axis 1) edge with the given size.
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            Vector2 With(Vector2 v, float f) => axis == 0 ? new Vector2(f, v.y) : new Vector2(v.x, f);
            var pivot = axis == 0 ? rect.pivot.x : rect.pivot.y;
            rect.anchorMin = With(rect.anchorMin, axis);
            rect.anchorMax = With(rect.anchorMax, axis);
            rect.sizeDelta = With(rect.sizeDelta, size);
            rect.anchoredPosition = With(rect.anchoredPosition, axis == 0 ? pos + size * pivot : -pos - size * (1 - pivot));
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
    }

    public class LayoutElement : UIBehaviour
    {
        public float minHeight { get; set; } = -1;
    }
}
