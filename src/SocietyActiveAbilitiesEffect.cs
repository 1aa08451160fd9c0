/*
 * Dispatches a society ability by name to an action on the source cell. Diplomacy, trade and join
 * abilities create tasks with luxury prices. The raid, subjugation and annexation abilities create
 * tasks and mark that the player attacked a society. Curse and population abilities create plain
 * tasks, and the find ability moves the camera to the society. Unknown names do nothing.
 */
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;

public class SocietyActiveAbilitiesEffect : Effect
{
	private string _abilityName;
	private SocietyContext _society;

	public SocietyActiveAbilitiesEffect(SocietyContext society, string abilityName)
	{
		_abilityName = abilityName;
		_society = society;
	}

	protected override void ResolveEffect()
	{
		switch (_abilityName)
		{
			case "ability_improve_relation_society_name":
                var improveRelationWithSocietyTemplate = new ImproveRelationWithSocietyTaskTemplate(_society, Source.Cell);
                TaskTemplate.CreateTaskFrom<ImproveRelationWithSocietyTaskTemplate>(improveRelationWithSocietyTemplate, Source.Cell, task =>
                {
					task.SourceTypeId = "diplomacy";
					// The luxury cost is negated so the task drains luxury.
					task.Prices.Add ("luxury", -ImproveRelationWithSocietyTaskTemplate.GetLuxuryCost (_society, Source.Cell));
                }, false);
                break;
			case "ability_trade_society_name":
                var tradeSocietyTemplate = new TradeSocietyTaskTemplate(_society, Source.Cell);
                TaskTemplate.CreateTaskFrom<TradeSocietyTaskTemplate>(tradeSocietyTemplate, Source.Cell, task =>
                {
					// Outside city cells a trade task gets no source type and no price.
					if (Source.Cell.CityCell) {
						task.SourceTypeId = "trading";
						var percent = SocietyController.GetTradeIncomePercent (_society);
						// A percent near zero is treated as 1 to avoid dividing by it. Example: a
						// bonus of 12 with percent 0.5 gives a price of 24.
						if (Mathf.Approximately (percent, 0f)) {
							percent = 1f;
						}
						task.Prices.Add ("luxury", TradeSocietyTaskTemplate.GetLuxuryBonus (_society, Source.Cell) / (percent));
					}
                }, false);
                break;
            case "ability_join_society_name":
                var joinSocietyTemplate = new JoinSocietyTaskTemplate(_society, Source.Cell);
                TaskTemplate.CreateTaskFrom<JoinSocietyTaskTemplate>(joinSocietyTemplate, Source.Cell, task =>
                {
					task.SourceTypeId = "diplomacy";
					task.Prices.Add ("luxury", -JoinSocietyTaskTemplate.GetLuxuryCost (_society, Source.Cell));
                }, false);
                // Joining also recomputes the cell's productivity right away.
                Source.Cell.UpdateProductivity();
                break;
            case "ability_raid_society_name":
                var raidTemplate = new RaidSocietyTaskTemplate(_society, Source.Cell);
                TaskTemplate.CreateTaskFrom<RaidSocietyTaskTemplate>(raidTemplate, Source.Cell);
                // Each of the three hostile abilities sets this global flag.
                GameContext.Current.IsPlayerAttackedSociety = true;
                break;
            case "ability_subjugation_society_name":
                var subjugationTemplate = new SubjugationSocietyTaskTemplate(_society, Source.Cell);
                TaskTemplate.CreateTaskFrom<SubjugationSocietyTaskTemplate>(subjugationTemplate, Source.Cell);
                GameContext.Current.IsPlayerAttackedSociety = true;
                break;
            case "ability_annexation_society_name":
                var annexationTemplate = new AnnexationSocietyTaskTemplate(_society, Source.Cell);
                TaskTemplate.CreateTaskFrom<AnnexationSocietyTaskTemplate>(annexationTemplate, Source.Cell);
                GameContext.Current.IsPlayerAttackedSociety = true;
                break;
            case "ability_seth_curse_society_name":
                var sethCurse = new SethCurseTaskTemplate(_society, Source.Cell);
                TaskTemplate.CreateTaskFrom<SethCurseTaskTemplate>(sethCurse, Source.Cell);
                break;
            case "ability_improve_society_population_name":
                var regionImprove = new ImproveRegionPopulation(Source.Cell);
                TaskTemplate.CreateTaskFrom<ImproveRegionPopulation>(regionImprove, Source.Cell);
                break;
            case "ability_find_attacker_society_name":
                // Falls back to the society's first explored cell; if neither exists, the camera
                // is not moved.
                var originCell = _society.GetSocietyOriginCell();
                if (originCell == null)
                    originCell = _society.GetSocietyCells().FirstOrDefault(c => c.IsExplored);
                if (originCell == null)
                    return;
                MapDragController.Instance.LookTo(null, originCell);
                break;
        }
    }
}
