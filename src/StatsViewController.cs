/*
 * Keeps the stats panel's population label, turn/year labels and tooltip texts in line with the
 * current GameContext. Start binds the view to the context. Each UpdateState call then rewrites
 * the labels from it. The first call writes the year text into both YearLabel and YearLabelMask
 * directly. Later calls run a short coroutine that flips between the two labels while the new text
 * is written.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class StatsViewController : ContextView<GameContext>
{
    public Text PopulationLabel;
    public GameObject TurnButton;

    public TooltipView HerbTooltip;
    public TooltipView PopulationTooltip;
    public TooltipView WorkerTooltip;
    public TooltipView YearTooltip;
	public IconsRichText YearLabel;
	public IconsRichText YearLabelMask;

	/// <summary>
	/// Set while UpdateYearLabel runs, so updates within its 0.1 s window start no second
	/// coroutine.
	/// </summary>
	private bool _labelUpdating = false;
	private bool _initializedYearText = false;

    void Start()
    {
        BindWith(GameController.CurrentGameContext());
    }

    protected override void UpdateState()
    {
		// The first update fills both labels without the swap, so they start with identical text.
		if (_initializedYearText) {
			if (!_labelUpdating) {
				StartCoroutine (UpdateYearLabel ()); 
			}
		} else {
			SetYearText (YearLabel);
			SetYearText (YearLabelMask);
			_initializedYearText = true;
		}
        PopulationLabel.text = string.Format("{0}/{1}", GetContext().Population, GetContext().PopulationLimit);

        HerbTooltip.text = LocalizationManager.Get("ui_stats_emblem");
        // The population figure is 250 per population unit; population 4 passes 1000.
        PopulationTooltip.text = LocalizationManager.Get("ui_stats_workers_population", LocalizationManager.Get("ui_stats_workers_title"),
                        LocalizationManager.Get("ui_stats_workers_descr"), 250 * GetContext().Population);
        // "0.#" keeps at most one decimal: 2.0 shows as "2", 1.5 as "1.5".
        WorkerTooltip.text = LocalizationManager.Get("ui_stats_workers_idle", GetContext().CultureFromIdlers.ToString("0.#"));

        YearTooltip.text = LocalizationManager.Get("ui_stast_year");
    }

	/// <summary>
	/// The mask, still holding the previous text, is shown while the hidden YearLabel receives the
	/// new text. After 0.1 s the labels swap back and the mask is brought up to date for the next
	/// change.
	/// </summary>
	private IEnumerator UpdateYearLabel(){
		_labelUpdating = true;
		YearLabel.textField.enabled = false;
		YearLabelMask.textField.enabled = true;
		SetYearText (YearLabel);
		yield return new WaitForSeconds(0.1f);
		YearLabelMask.textField.enabled = false;
		YearLabel.textField.enabled = true;
		SetYearText (YearLabelMask);
		_labelUpdating = false;
		yield return null;
	}

	private void SetYearText(IconsRichText target){
		// Non-positive years are negated before formatting; Year -300 passes 300, and 0 stays 0.
		if (GetContext ().Year > 0) {
			target.text = LocalizationManager.Get ("ui_turn_and_year",
				LocalizationManager.GetWithoutRounding ("ui_turn", GetContext ().Turn),
				LocalizationManager.GetWithoutRounding ("ui_year", GetContext ().Year));
		} else {
			target.text = LocalizationManager.Get ("ui_turn_and_year",
				LocalizationManager.GetWithoutRounding ("ui_turn", GetContext ().Turn),
				LocalizationManager.GetWithoutRounding ("ui_year", -GetContext ().Year));
		}
	}
}
