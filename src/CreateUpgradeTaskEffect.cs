/*
 * An effect that, when resolved, creates an upgrade task on the source's cell for one improvement.
 * It picks the upgrades template class by matching the improvement id exactly. Each template gets
 * the same bonus string and worker food cost.
 */
using UnityEngine;

public class CreateUpgradeTaskEffect : Effect
{
	private readonly string _improvementId;

	private readonly string _bonus;

	private float _workerFoodCost;

	public CreateUpgradeTaskEffect(string improvementId, string bonus, float workerFoodCost)
	{
		_improvementId = improvementId;
		_bonus = bonus;
		_workerFoodCost = workerFoodCost;
	}

	/// <summary>
	/// The checks are separate ifs, but the ids are distinct, so at most one branch runs. An id
	/// that matches none of them, including null, resolves to nothing.
	/// </summary>
	protected override void ResolveEffect()
	{
		if (_improvementId == "pasture")
		{
			PastureUpgradesTaskTemplate template = new PastureUpgradesTaskTemplate(_bonus, _workerFoodCost);
			// The bonus and worker food cost pass to the template unchanged; no parent task is
			// given.
			TaskTemplate.CreateTaskFrom(template, base.Source.Cell, null);
		}
		if (_improvementId == "field_grain")
		{
			FieldGrainUpgradesTaskTemplate template2 = new FieldGrainUpgradesTaskTemplate(_bonus, _workerFoodCost);
			TaskTemplate.CreateTaskFrom(template2, base.Source.Cell, null);
		}
		if (_improvementId == "field_flax")
		{
			FieldFlaxUpgradesTaskTemplate template3 = new FieldFlaxUpgradesTaskTemplate(_bonus, _workerFoodCost);
			TaskTemplate.CreateTaskFrom(template3, base.Source.Cell, null);
		}
		if (_improvementId == "workshop")
		{
			WorkshopUpgradesTaskTemplate template4 = new WorkshopUpgradesTaskTemplate(_bonus, _workerFoodCost);
			TaskTemplate.CreateTaskFrom(template4, base.Source.Cell, null);
		}
		if (_improvementId == "jewellery_workshop")
		{
			JewelleryWorkshopUpgradesTaskTemplate template5 = new JewelleryWorkshopUpgradesTaskTemplate(_bonus, _workerFoodCost);
			TaskTemplate.CreateTaskFrom(template5, base.Source.Cell, null);
		}
		// Matching is exact and case-sensitive, so the barracks template is only used when the id
		// is given as "barraks".
		if (_improvementId == "barraks")
		{
			BarracksUpgradesTaskTemplate template6 = new BarracksUpgradesTaskTemplate(_bonus, _workerFoodCost);
			TaskTemplate.CreateTaskFrom(template6, base.Source.Cell, null);
		}
	}
}
