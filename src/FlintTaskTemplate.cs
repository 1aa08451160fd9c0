/*
 * Runs a permanent flint task that multiplies production on the cell by 1.2 once it is assigned,
 * and shows the same percentage in its text. It needs no worker, is not cancelled by improvements
 * and keeps no state.
 */
using System.Collections.Generic;

public class FlintTaskTemplate : TaskTemplateSource
{
	private const float ProductivityModifier = 0.2f;

	public override TaskTemplate CreateTemplate()
	{
		// 0.2 * 100 = 20, which the text shows as "20%".
		const float modifier = ProductivityModifier * 100;

		return
			Template.Name("task_flint_name")
				.DynamicText((ctx, cell) => LocalizationManager.Get("task_flint_text", $"{modifier}%"))
				.AssignRule(p =>
				{
					p.WorkerRequired = false;
				})
				.WithParameters(p =>
				{
					p.Endless = true;
					p.CancelableWhenEmpty = false;
					p.CancelableByImprovement = false;
					p.TaskIconId = "icon_stones";
					p.TaskBackgroundId = "work_green";
				})
				.TriggeredAbility(p =>
				{
					p.Effect = () =>
					{
						var name = "task_flint_name";
						// 1 + 20 / 100 = 1.2 production multiplier.
						var productionModifier = new TaskPriceModifiers { MultiplyModifier = 1 + modifier / 100 };
						var modifierDic = new Dictionary<string, TaskPriceModifiers> { { "production", productionModifier } };

						return new ChangeModifierModifiersEffect(name, modifierDic, ChangeModifierModifiersEffect.AllImprovements(new[] { "cells" }));
					};
					p.AddTimingRule(new DefaultExpiredOnAssign());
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
