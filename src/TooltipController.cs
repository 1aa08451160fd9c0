/*
 * Shows a TooltipView when the pointer enters this UI element, and hides it when a touch or left
 * mouse press lands outside the element's box. Start adds a BoxCollider2D sized to the
 * RectTransform and finds the tooltip among the children. Start runs again on pointer enter, and
 * from Update while the collider is missing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TooltipController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public TooltipView tooltip;

    private Camera _mainCamera;
    private BoxCollider2D boxCollider;

    public Camera MainCamera { get { return _mainCamera ?? (_mainCamera = Camera.main); } }

    private void Start()
    {
        if (boxCollider == null)
        {
            boxCollider = gameObject.AddComponent<BoxCollider2D>();
            // The collider takes the RectTransform's sizeDelta and serves as the hit area for
            // hiding.
            boxCollider.size = GetComponent<RectTransform>().sizeDelta;
        }

        if (tooltip == null)
        {
            tooltip = gameObject.GetComponentInChildren<TooltipView>(true);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Start();
        tooltip.ShowImmediately();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        
    }

    private void Update()
    {
        if (boxCollider == null)
        {
            Start();
        }

        // This runs every frame while any touch exists, not only when a touch begins.
        if (Input.touchCount > 0) TryHideTooltip(Input.GetTouch(0).position);

        if (Input.GetMouseButtonDown(0)) TryHideTooltip(Input.mousePosition);
    }

    private void TryHideTooltip(Vector2 position)
    {
        var pos = MainCamera.ScreenToWorldPoint(position);
        // The point takes the collider's depth, so Bounds.Contains effectively tests only x and y.
        pos.z = boxCollider.bounds.center.z;

        if (!boxCollider.bounds.Contains(pos))
        {
            tooltip.HideImmediately();
        }
    }
}
