// Stand-in for UnityEngine.UI.ScrollRect (Unity UI): holds the normalized scroll position (0..1 on
// each axis, starting at the top left) and fires onValueChanged when it changes; a drag across the
// whole view scrolls the whole range. With a content, the position is where the content lies behind
// the view (the scroll rect's own rect), setting it moves the content, and a move of the content (by
// code too) fires onValueChanged in the LateUpdate after it, as in Unity.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private Vector2 _position = new Vector2(0, 1), _contentAt;

        public UnityEvent<Vector2> onValueChanged { get; set; } = new UnityEvent<Vector2>();
        public RectTransform content { get; set; }

        public Vector2 normalizedPosition
        {
            get
            {
                if (content == null) return _position;
                var (view, min, hidden) = Bounds();
                float At(float v, float c, float h) => h > 0 ? (v - c) / h : v > c ? 1 : 0;
                return new Vector2(At(view.x, min.x, hidden.x), At(view.y, min.y, hidden.y));
            }
            set
            {
                value = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
                if (content != null)
                {
                    var (view, min, hidden) = Bounds();
                    content.position += new Vector3(hidden.x > 0 ? view.x - value.x * hidden.x - min.x : 0, hidden.y > 0 ? view.y - value.y * hidden.y - min.y : 0, 0);
                    return;
                }
                if (_position == value) return;
                _position = value;
                onValueChanged.Invoke(value);
            }
        }

        public float horizontalNormalizedPosition
        {
            get => normalizedPosition.x;
            set => normalizedPosition = new Vector2(value, normalizedPosition.y);
        }

        public float verticalNormalizedPosition
        {
            get => normalizedPosition.y;
            set => normalizedPosition = new Vector2(normalizedPosition.x, value);
        }

        // The view's and the content's lower left corners, and how much wider and taller the content is, in the world.
        (Vector2 view, Vector2 content, Vector2 hidden) Bounds()
        {
            Vector3[] v = new Vector3[4], c = new Vector3[4];
            ((RectTransform)transform).GetWorldCorners(v);
            content.GetWorldCorners(c);
            return (v[0], c[0], (Vector2)(c[2] - c[0]) - (Vector2)(v[2] - v[0]));
        }

        void LateUpdate()
        {
            if (content == null || content.anchoredPosition == _contentAt) return;
            _contentAt = content.anchoredPosition;
            onValueChanged.Invoke(normalizedPosition);
        }

        public void OnBeginDrag(PointerEventData eventData) { }

        // Dragging the content right or up shows what lies to the left or below.
        public void OnDrag(PointerEventData eventData)
        {
            var size = ((RectTransform)transform).rect.size;
            if (size.x > 0 && size.y > 0)
                normalizedPosition -= new Vector2(eventData.delta.x / size.x, eventData.delta.y / size.y);
        }

        public void OnEndDrag(PointerEventData eventData) { }
    }
}
