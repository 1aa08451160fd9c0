/*
 * Builds an endless, worker-free task template that can be assigned only on highland or hill
 * landscapes. While it stands it adds a production price modifier, it sends a notification when
 * cancelled, and it offers an exterminate ability. ProductionBonus feeds both the task text and
 * the modifier, so one edit changes both. Nothing beyond the source itself is kept in saved state.
 */
using System.Collections.Generic;

public class AcaciaTaskTemplate : TaskTemplateSource
{
	public const int ProductBonus = 12;
	public const int TaskDuration = 4;

	private const float ProductionBonus = 0.2f;

	public AcaciaTaskTemplate()
	{
	}

	public override TaskTemplate CreateTemplate()
	{
		return Template
			.Name("task_acacia_name")
			.DynamicText((ctx, cell) => LocalizationManager.Get("task_acacia_text", ProductionBonus.ToString("0.#")))
			.AssignRule(p =>
			{
				p.WorkerRequired = false;
				// Only these two exact landscape IDs pass; any other ID fails the condition.
				p.Condition = (task, cell) => cell.CellLandscape.ID == "h_highlands" || cell.CellLandscape.ID == "h_hills";
			})
			.CancelRule(p =>
			{
				p.Effect = () => new SendNotificationEffect(LocalizationManager.Get("task_simple_improvement_canceled_text", LocalizationManager.Get("task_acacia_name")), "icon_acacia", "menu_red");
			})
			.WithParameters(p =>
			{
				p.Endless = true;
				p.CancelableWhenEmpty = false;
				p.CancelableByImprovement = true;
				p.TaskIconId = "icon_acacia";
				p.TaskBackgroundId = "work_green";
			})
			.TriggeredAbility(p =>
			{
				p.Text = "Даёт +0.2 prod в ход на рабочего.";
				// A single "production" entry adds ProductionBonus (0.2), scoped by the "cells"
				// list.
				p.Effect = () => new ChangeModifierModifiersEffect("task_acacia_name", new Dictionary<string, TaskPriceModifiers>() { { "production", new TaskPriceModifiers { AddModifier = ProductionBonus } } }, new List<string> { "cells" });
				p.AddTimingRule(new DefaultExpiredOnAssign());
			})
			.ActivatedAbility(p =>
			{
				p.Name = "ability_exterminate_acacia_name";
				// ProductBonus (12) and TaskDuration (4) are used only in this text. The
				// stop-production note is always appended here, whereas the abandoned-village
				// ability drops it on non-city cells.
				p.DynamicText = context => LocalizationManager.Get("task_exterminate_acacia_text", ProductBonus, TaskDuration) + LocalizationManager.Get("tooltip_stop_production_text");
				p.Effect = () => new ExterminateTaskEffect("task_acacia_name");
			});
	}

	public override TaskTemplateSourceState GetState()
	{
		return new TaskTemplateSourceState(this);
	}

	public override void SetState(TaskTemplateSourceState state)
	{
	}
}
