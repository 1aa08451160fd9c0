// Stand-in for UnityEngine.UI.ScrollRect (Unity UI): holds the normalized scroll position (0..1 on
// each axis, starting at the top left) and fires onValueChanged when it changes; a drag across the
// whole view scrolls the whole range.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private Vector2 _position = new Vector2(0, 1);

        public UnityEvent<Vector2> onValueChanged { get; set; } = new UnityEvent<Vector2>();

        public Vector2 normalizedPosition
        {
            get => _position;
            set
            {
                value = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
                if (_position == value) return;
                _position = value;
                onValueChanged.Invoke(value);
            }
        }

        public float horizontalNormalizedPosition
        {
            get => _position.x;
            set => normalizedPosition = new Vector2(value, _position.y);
        }

        public float verticalNormalizedPosition
        {
            get => _position.y;
            set => normalizedPosition = new Vector2(_position.x, value);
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
