/*
 * Builds and shows a dialog describing the society on the source cell. The title uses a generic
 * Egyptians name for some cell ids and the society's cult name otherwise. The body joins a short
 * activity description, population and army figures worded by map and control type, a count of the
 * society's cells with what they produce, and a list of bonus resources.
 */
using System.Text;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;

public class ExploreSocietyEffect : Effect
{
	public ExploreSocietyEffect ()
	{
	}

	protected override void ResolveEffect ()
	{
		var society = GameContext.Current.Societies [Source.Cell.SocietyId];
		var isCityMap = society.IsOnCityMap;

		// The ordinal prefix ED0 covers ids such as ED01 through ED09; ED10 lacks that prefix, so
		// it is listed on its own.
		var name = Source.Cell.ID.StartsWith ("ED0", System.StringComparison.Ordinal) || Source.Cell.ID == "ED10" ? LocalizationManager.Get ("explore_independent_tribe_egyptians_title") : society.CultName;
		var title = LocalizationManager.Get ("explore_independent_tribe_title", name);
		var descriptionShort = GetSocietyShortDescription (society);
		var populationIncrement = isCityMap ? "explore_independent_tribe_descr_workers_increment_city" : "explore_independent_tribe_descr_workers_increment_egypt";
		// Dependent societies show no population increment text.
		populationIncrement = society.ControlType == SocietyControlType.Dependent ? string.Empty : LocalizationManager.Get (populationIncrement, society.PopulationIncrementString);
		var armyIncrement = isCityMap ? "explore_independent_tribe_descr_army_increment_city" : "explore_independent_tribe_descr_army_increment_egypt";
		armyIncrement = LocalizationManager.Get (armyIncrement, Global.GetSignedValueString (society.ArmyIncrementText, "0.#"));

		// True for Controlled societies; on the Egypt map those get the wording without army
		// figures.
		var isNotControl = society.ControlType == SocietyControlType.Controlled;
		// The city map shows total population, while the Egypt map shows the population for this
		// cell.
		var populationId = isCityMap ? (object)society.TotalPopulationString : society.PopulationStringPerCell (Source.Cell.ID);
		var descriptionWorkersValue = isCityMap ?
			LocalizationManager.Get ("explore_independent_tribe_descr_workers_amount_city", populationId, society.PopulationLimit, populationIncrement, society.Army, armyIncrement) :
			isNotControl ?
				LocalizationManager.Get ("explore_independent_tribe_descr_workers_amount_egypt_no_army", populationId, populationIncrement) :
				LocalizationManager.Get ("explore_independent_tribe_descr_workers_amount_egypt", populationId, populationIncrement, society.Army, armyIncrement);

		var controlledRegionsDescr = GetControlledRegionsString (society, isCityMap);
		var productionBonusDescr = GetProductionBonusString (society, isCityMap);

		var text = LocalizationManager.Get ("explore_independent_tribe_descr",
						   title,
						   descriptionShort,
						   descriptionWorkersValue,
						   controlledRegionsDescr,
						   productionBonusDescr,
						   society.RelationToPlayerName);

		EventDialogController.ShowDialog (null, title, text, society.FrescoId, "top");
	}

	string GetSocietyShortDescription (SocietyContext society)
	{
		return LocalizationManager.Get ("explore_independent_tribe_activity_description", 
					      society.ControlTypeName, 
					      society.ActivityPeopleName, 
					      society.ActivityDescription);
	}

	string GetControlledRegionsString (SocietyContext society, bool isCityMap)
	{
		var controlledRegionsPattern = isCityMap ? "explore_independent_tribe_descr_controller_cities" : "explore_independent_tribe_descr_controller_regions";

		var map = (isCityMap ? GameContext.Current.City : GameContext.Current.Egypt).Cells.Values;

		// Counts the cells on the same map that belong to this society.
		var controlledCells = map.Where (c => c.SocietyId == society.SocietyId).ToArray ();

		var producedReseources = society.GetAllProductedResoures();

		var sb = new StringBuilder ();
		var isProductionEmpty = true;
		foreach (var resourceAmount in producedReseources) {
			// Amounts below 0.1 are skipped, so they never show as "0".
			if (resourceAmount.Value < 0.1f)
				continue;
			isProductionEmpty = false;
			sb.Append (string.Format ("{0} <icon={1}/> ", resourceAmount.Value.ToString ("0.#"), Consts.Resource.ResourceToIcon [resourceAmount.Key]));
		}

		// When nothing reaches 0.1, the production part is an empty string.
		var producedReseourcesString = isProductionEmpty ? string.Empty : LocalizationManager.Get ("explore_independent_tribe_descr_production", sb.ToString ());

		return LocalizationManager.Get (controlledRegionsPattern, 
			controlledCells.Length,
			producedReseourcesString);
	}

	string GetProductionBonusString (SocietyContext society, bool isCityMap)
	{
		var bonusProductedResoures = society.GetAllBonusProductedResoures ();
		// Returns empty for a null or empty list. If every amount is below 0.1, the localized text
		// still appears, with an empty list.
		if (bonusProductedResoures == null || !bonusProductedResoures.Any ())
			return string.Empty;

		var sb = new StringBuilder ();
		foreach (var resourceAmount in bonusProductedResoures) {
			if (resourceAmount.Value < 0.1f)
				continue;
			// "0.#" drops a trailing zero, so 3 shows as "+3" and 1.2 as "+1.2".
			sb.Append (string.Format ("+{0} <icon={1}/> ", resourceAmount.Value.ToString ("0.#"), Consts.Resource.ResourceToIcon [resourceAmount.Key]));
		}

		return LocalizationManager.Get ("explore_independent_tribe_descr_resources_bonus", sb.ToString ());
	}
}
