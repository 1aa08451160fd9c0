using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A start bonus or game parameter: its icon and name, marked while selected. A click on an
/// enabled one reports it through OnSelected; hovering shows its description.
/// </summary>
public class BonusView : ContextView<StartBonusContext>, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public Image Icon;
    public Text Name;
    public Image Selection;

    [NonSerialized] public TooltipView Tooltip;

    public event Action<StartBonusContext> OnSelected;

    protected override void UpdateState()
    {
        Icon.sprite = IconProvider.GetIcon(GetContext().IconID);
        Name.text = LocalizationManager.Get(GetContext().Name);
        Selection.gameObject.SetActive(GetContext().Selected);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (GetContext().Enabled && OnSelected != null)
            OnSelected(GetContext());
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Tooltip.text = string.Format("<color=blue>{0}</color>\n{1}", LocalizationManager.Get(GetContext().Name), LocalizationManager.Get(GetContext().Description));
        Tooltip.transform.position = transform.position;
        Tooltip.ShowImmediately();
    }

    public void OnPointerExit(PointerEventData eventData) => Tooltip.HideImmediately();
}
