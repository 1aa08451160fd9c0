/*
 * Lets an achievement icon show its description on hover while the parent list still scrolls. Drag
 * events are passed to the parent scroll rect, and starting a drag hides the tooltip and blocks
 * hover until the drag ends.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class AchievementItemView : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    public Image Icon;

    public string AchievementId;

    public ScrollRect ParentScrollRect;

    public AchievementsView AchievementsView;

    [System.NonSerialized]
    public bool Unlocked;

    // если игрок начинает скроллить - то тултип сразу убираем.
    private bool _draging;

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (_draging)
            return;

        AchievementsView.ShowAchievementDescription(this);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Forwarding is needed because this handler takes the drag, so the scroll rect would not
        // move on its own.
        ParentScrollRect.OnDrag(eventData);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        _draging = true;
        ParentScrollRect.OnBeginDrag(eventData);
        AchievementsView.Tooltip.HideImmediately();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        _draging = false;
        ParentScrollRect.OnEndDrag(eventData);
    }
}
