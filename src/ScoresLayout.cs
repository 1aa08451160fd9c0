/*
 * Fills a scores panel. AddQuestRow adds one row per quest, whose status text and points depend on
 * its result. The extra icon can be shown or hidden, and the icon grid spacing changes to match.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoresLayout : InformationLayout
{
    public GameObject QuestsContainer;

    public IconsRichText Total;
    public IconsRichText PrologueScore;

    public ScoresIconView Icon1;
    public ScoresIconView Icon2;
    public ScoresIconView Icon3;
    public ScoresIconView Icon4;
    public ScoresIconView Icon5;
    public ScoresIconView ExtraIcon;

    public ChallengeRowView RowPrefab;

    public GridLayoutGroup iconsLayoutGroup;

    public void ShowExtraIcon(string icon, string tooltip)
    {
        this.ExtraIcon.gameObject.SetActive(true);
        this.ExtraIcon.Icon.sprite = IconProvider.GetIcon(icon);
        this.ExtraIcon.TooltipText = tooltip;
        // Spacing is tighter while the extra icon is visible; HideExtraIcon restores 40.
        iconsLayoutGroup.spacing = new Vector2(25, 0);
    }

    public void HideExtraIcon()
    {
        this.ExtraIcon.gameObject.SetActive(false);
        iconsLayoutGroup.spacing = new Vector2(40, 0);
    }

    public void AddQuestRow(string name, string winType)
    {
        string label = string.Empty;
        int score = 0;
        // Points by result: gold 3, silver 2, bronze 1. Fail and miss both give 0 and differ only
        // in status text, and any other string is treated as miss.
        switch (winType)
        {
            case "gold" :
                label = "general_scores_descr3";
                score = 3;
                break;
            case "silver" :
                label = "general_scores_descr4";
                score = 2;
                break;
            case "bronze" :
                label = "general_scores_descr5";
                score = 1;
                break;
            case "fail" :
                label = "general_scores_descr6";
                break;
            case "miss":
            default:
                label = "general_scores_descr7";
                break;
        }

        var go = Instantiate(this.RowPrefab);
        go.Name.text   = name;
        go.Status.text = LocalizationManager.Get(label);
        go.Score.text  = score.ToString();
        // Positive scores are shown in green with a plus sign, for example "+2"; zero stays a
        // plain "0".
        if (score > 0)
        {
            go.Score.text = string.Format("<color=green>+{0}</color>", score);
        }
        // Local scale is reset after SetParent, which keeps world scale by default.
        go.transform.SetParent(this.QuestsContainer.transform);
        go.transform.localScale = Vector3.one;
    }
}
