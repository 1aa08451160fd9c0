using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A save slot: who saved it, when, and the icons of its bonuses and rules. A click selects the
/// slot and shows its turn and population on the tooltip, which scrolling the list hides.
/// </summary>
public class SaveLoadView : ContextView<SaveContext>, IPointerClickHandler
{
    public static TooltipView ShownTooltip;

    public Text NameText;
    public Text DateText;
    public Image SocialIcon;
    /// <summary>
    /// The four bonuses, then the four rules.
    /// </summary>
    public Image[] Icons = new Image[0];
    public Image Selection;
    public TooltipView Tooltip;

    public void OnScroll(Vector2 position)
    {
        if (ShownTooltip != null)
            ShownTooltip.HideImmediately();
    }

    protected override void UpdateState()
    {
        var save = GetContext();
        Selection.gameObject.SetActive(save == SaveLoadController.Instance.SelectedSave);
        NameText.text = save.IsUsed ? save.Name : LocalizationManager.Get("ui_empty_slot");
        DateText.text = save.IsUsed ? save.SaveDateTime.ToString("g") : string.Empty;
        SocialIcon.sprite = save.IsUsed ? IconProvider.GetIcon(save.SocialIconID) : null;
        var iconIds = new[] { save.FirstBonusIcon, save.SecondBonusIcon, save.ThirdBonusIcon, save.FourthBonusIcon,
            save.FirstRuleIcon, save.SecondRuleIcon, save.ThirdRuleIcon, save.FourthRuleIcon };
        for (int i = 0; i < Icons.Length && i < iconIds.Length; i++)
        {
            Icons[i].gameObject.SetActive(save.IsUsed && !string.IsNullOrEmpty(iconIds[i]));
            Icons[i].sprite = IconProvider.GetIcon(iconIds[i]);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        SaveLoadController.Instance.Select(GetContext());
        if (ShownTooltip != null)
            ShownTooltip.HideImmediately();
        ShownTooltip = Tooltip;
        Tooltip.text = GetContext().IsUsed ? LocalizationManager.Get("ui_turn", GetContext().Turn) + "\n"
            + LocalizationManager.Get("ui_save_population", GetContext().Population) : string.Empty;
        Tooltip.ShowImmediately();
    }
}
