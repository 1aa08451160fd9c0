using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// An icon of a results screen. Its text is put on the tooltip, which icons may share, while the
/// pointer is over it.
/// </summary>
public class ScoresIconView : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Image Icon;
    public Image Background;
    public TooltipView Tooltip;

    public string TooltipText { get; set; }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Tooltip.text = TooltipText;
        Tooltip.transform.position = transform.position;
        Tooltip.ShowImmediately();
    }

    public void OnPointerExit(PointerEventData eventData) => Tooltip.HideImmediately();
}
