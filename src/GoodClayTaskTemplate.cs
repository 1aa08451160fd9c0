/*
 * Runs a permanent good-clay task that multiplies production by 1 + ProductBonus for both cell and
 * building scopes. Unlike the other templates here, its modifier uses a timing rule tied to
 * changes of its source. The task keeps no state.
 */
using System.Collections.Generic;
using UnityEngine;

public class GoodClayTaskTemplate : TaskTemplateSource
{
	public const float ProductBonus = 0.5f;

	public override TaskTemplate CreateTemplate()
	{
		return
			Template.Name("task_goodclay_name")
				.DynamicText((ctx, cell) => LocalizationManager.Get("task_goodclay_text", Global.GetIncomePercentPerTurnString(Mathf.RoundToInt(100*ProductBonus), "production")))
				.AssignRule(p =>
				{
					p.WorkerRequired = false;
				})
				.WithParameters(p =>
				{
					p.Endless = true;
					p.CancelableWhenEmpty = false;
					p.TaskIconId = "icon_clay";
					p.TaskBackgroundId = "work_green";
				})
				.TriggeredAbility(p =>
				{
					p.Text = "Даёт +100% food в ход для построек.";
					p.Effect = () =>
					{
						var name = "task_goodclay_name";
						// 1 + 0.5 = 1.5 production multiplier.
						var productionBuildingModifier = new TaskPriceModifiers { MultiplyModifier = 1f + ProductBonus };
						var modifier = new Dictionary<string, TaskPriceModifiers> { { "production", productionBuildingModifier } };

						// Targets both the "cells" and "builds" scopes, while the other templates
						// use only "cells".
						return new ChangeModifierModifiersEffect(name, modifier, new List<string>{"cells","builds"});
					};
					// Tied to source changes rather than assignment, unlike the other modifiers in
					// these templates.
					p.AddTimingRule(new DefaultExpiredOnSourceChanged());
				})
			;
	}

	public override TaskTemplateSourceState GetState()
	{
		return new TaskTemplateSourceState(this);
	}

	public override void SetState(TaskTemplateSourceState state)
	{
	}
}
