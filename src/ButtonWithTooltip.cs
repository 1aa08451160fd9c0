using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A button with a tooltip child shown while the pointer is over it; only one such tooltip is
/// shown at a time. A dialog button keeps its tooltip after the pointer leaves, until HideTooltip.
/// With UseSpecialTooltipLogic the Button component itself is off and clicks reach its onClick
/// through this component, while it is interactable.
/// </summary>
public class ButtonWithTooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public TooltipView tooltip;

    public bool IsDialogButton;

    public bool UseSpecialTooltipLogic;

    /// <summary>
    /// Read by UpdateLockedState; a locked button is not interactable.
    /// </summary>
    public Func<bool> IsLocked = () => false;

    private static ButtonWithTooltip _shown;

    // Set through Interactable (EventDialogController.SetButtonLocked); UpdateLockedState keeps it.
    private bool _lockedByHand;

    public string TooltipText { set => tooltip.text = value; }

    public bool Interactable
    {
        get { return GetComponent<Button>().interactable; }
        set { _lockedByHand = !value; GetComponent<Button>().interactable = value; }
    }

    public void UpdateLockedState() => GetComponent<Button>().interactable = !_lockedByHand && !IsLocked();

    public void LockTooltip() => tooltip.Lock();

    public void UnlockTooltip() => tooltip.Unlock();

    public static void HideTooltip()
    {
        if (_shown != null)
            _shown.tooltip.HideImmediately();
        _shown = null;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        HideTooltip();
        _shown = this;
        tooltip.ShowImmediately();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (IsDialogButton)
            return;
        tooltip.HideImmediately();
        if (_shown == this)
            _shown = null;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (UseSpecialTooltipLogic && eventData.button == PointerEventData.InputButton.Left && Interactable)
            GetComponent<Button>().onClick.Invoke();
    }
}
