/*
 * Builds only the dynamic text for upgrading one strategic improvement on one cell; no name or
 * rules are set on the template. The text combines a progress line for the improvement, a bonus
 * line chosen by BonusTextId, extra lines for settlements and administration, and a cost line into
 * one string that shows the next level. State stores the cell id and the improvement id. SetState
 * finds the improvement again on that cell, so both must still exist when loading.
 */
using System.Collections.Generic;
using System.Linq;

public class StrategicImprovementUpgradeTaskTemplate : TaskTemplateSource
{
	public StrategicImprovementUpgradeTaskTemplate(CellContext cell, StrategicImprovementContext improvementContext)
	{
		// Only the cell's id is kept; nothing in this class holds the cell object itself.
		this._cellId = cell.ID;
		this._improvementContext = improvementContext;
	}

	public override TaskTemplate CreateTemplate()
	{
		return Template.DynamicText(delegate(CellTaskContext context, CellContext cellContext)
		{
			string text = LocalizationManager.Get("strategic_improvement_" + this._improvementContext.Id + "_progress", new object[0]);
			string text2;
			if (this._improvementContext.BonusTextId == "ui_strategic_improvement_bonus_to_fortress")
			{
				// The fortress bonus is shown as a percent (0.25 gives 25) next to the value of
				// the first bonus entry, so Bonus must not be empty here.
				text2 = LocalizationManager.Get(this._improvementContext.BonusTextId, new object[]
				{
					cellContext.BonusFromFortress * 100f,
					this._improvementContext.Bonus.First<KeyValuePair<string, float>>().Value,
					"sword"
				});
			}
			else if (this._improvementContext.BonusTextId == "ui_strategic_improvement_bonus_to_strategic_resources")
			{
				text2 = LocalizationManager.Get(this._improvementContext.BonusTextId, new object[]
				{
					this._improvementContext.GetBonusForStrategicResources()
				});
			}
			else if (this._improvementContext.BonusTextId == "necropolis_bonus_text")
			{
				text2 = LocalizationManager.Get(this._improvementContext.BonusTextId, new object[]
				{
					this._improvementContext.Bonus.First<KeyValuePair<string, float>>().Value.ToString("0.#")
				});
			}
			else
			{
				int levelModifier = 0;
				if (this._improvementContext.Id == "barracks")
				{
					levelModifier = this._improvementContext.Level;
				}
				// In the general case, each bonus entry is flattened into two format arguments,
				// its value and then its icon. For example, a food bonus of 2 gives "2" and food's
				// icon. For barracks the current level is added to each value, so level 3 with a
				// bonus of 2 gives "5".
				text2 = LocalizationManager.Get(this._improvementContext.BonusTextId, (from x in this._improvementContext.Bonus
				select new string[]
				{
					(x.Value + (float)levelModifier).ToString(),
					Consts.Resource.ResourceToIcon[x.Key]
				}).SelectMany((string[] x) => x).ToArray<string>());
			}
			// Settlements append a population bonus of 1 to whichever bonus text was chosen above.
			if (this._improvementContext.Id == "settlements")
			{
				text2 += LocalizationManager.Get("ui_strategic_improvement_bonus_to_population", new object[]
				{
					1
				});
			}
			// Once tech_hereditary_bureaucracy is explored, administration gets an extra line that
			// reuses the necropolis text with a value of 1.
			if (this._improvementContext.Id == "administration" && GameContext.Current.Techs["tech_hereditary_bureaucracy"].Explored)
			{
				text2 = text2 + "\n" + LocalizationManager.Get("necropolis_bonus_text", new object[]
				{
					1f.ToString("0.#")
				});
			}
			string cost = LocalizationManager.Get("ui_strategic_improvement_cost", new object[]
			{
				this._improvementContext.ToCostText("-", this._improvementContext.CostIncrementByLevel),
				this._improvementContext.Duration
			});
			// Level + 1 shows the level the upgrade leads to, e.g. an improvement at level 2 shows
			// 3.
			return LocalizationManager.Get("ui_strategic_improvements_progress", new object[]
			{
				this._improvementContext.Name,
				this._improvementContext.Level + 1,
				text,
				text2,
				cost
			});
		});
	}

	public override TaskTemplateSourceState GetState()
	{
		return new TaskTemplateSourceState(this)
		{
			Variables = 
			{
				["_cellId"] = this._cellId,
				["improvementId"] = this._improvementContext.Id
			}
		};
	}

	public override void SetState(TaskTemplateSourceState state)
	{
		this._cellId = (string)state.Variables["_cellId"];
		string improvementId = (string)state.Variables["improvementId"];
		// First throws if no improvement with the saved id exists on the restored cell.
		this._improvementContext = GameContext.Current.FindCell(this._cellId).StrategicImprovements.First((StrategicImprovementContext i) => i.Id == improvementId);
	}

	private StrategicImprovementContext _improvementContext;

	private string _cellId;
}
