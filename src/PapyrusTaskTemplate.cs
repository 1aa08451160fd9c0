/*
 * Builds an endless, workerless task for shore cells with swamp gathering land, which adds a flat
 * bonus to both food and production while it stands. The builder chain sets the text, the cell
 * rule and the display parameters. It also adds a red notification for when an improvement cancels
 * the task, the triggered bonus, and an activated ability that exterminates the task. Nothing is
 * kept per instance, so the state hooks carry no variables.
 */
using Facebook.Unity;
using System;
using System.Collections.Generic;

public class PapyrusTaskTemplate : TaskTemplateSource {

	public const Int32 ExterminateFoodBonus = 4; //Exterminate bonus food
	public const Int32 ExterminateProductBonus = 4; //Exterminate bonus production

	public const Int32 ExterminateDuration = 4;
	public const Single FoodProdBonus = 0.1f; // bonus_g_pap

	public override TaskTemplate CreateTemplate(){

		return TaskTemplateSource.Template.Name("task_papyrus_name")
			.DynamicText((CellTaskContext ctx, CellContext cell) => LocalizationManager.Get("task_papyrus_text", FoodProdBonus.ToString("0.#"), FoodProdBonus.ToString("0.#") ))
			.AssignRule((TaskAssignRule.Parameters p) => {
				p.WorkerRequired = false;
				// The HasTask check keeps a second copy of this task off a cell that already holds
				// it, so the bonus cannot stack.
				p.Condition = (CellTask task, CellContext cell) => !cell.HasTask("task_papyrus_name") && cell.CellLandscape.ID == "h_shore" && cell.CellLandType.ID == "e_swamp_gathering";
			})
			.WithParameters((TaskParameters p) => {

				p.Endless = true;
				p.CancelableByImprovement = true;
				p.TaskIconId = "icon_papyrus";
				p.TaskBackgroundId = "work_green";

			})
			.CancelRule((TaskCancelRule.Parameters p) => p.Effect = () => new SendNotificationEffect(LocalizationManager.Get("task_simple_improvement_canceled_text", LocalizationManager.Get("task_papyrus_name")), "icon_papyrus", "menu_red"))
		    .TriggeredAbility((TriggeredAbilityParameters p) => {
				p.Text = "Даёт +0.1 food в ход на рабочего.";
				// One FoodProdBonus constant drives both the food and the production entries, so
				// changing it moves both.
				p.Effect = () => new ChangeModifierModifiersEffect("task_papyrus_name", new Dictionary<String, TaskPriceModifiers>{
					{"food", new TaskPriceModifiers{AddModifier = FoodProdBonus}},
					{"production", new TaskPriceModifiers{AddModifier = FoodProdBonus}}
				}, new List<string> { "cells" } );
				p.AddTimingRule(new DefaultExpiredOnAssign());

			})
			.ActivatedAbility((ActivatedAbilityParameters p) => {

				p.Name = "ability_papyrus_name";
				// In this template the three Exterminate constants appear only in this text; the
				// effect itself receives just the task name.
				p.DynamicText = context => LocalizationManager.Get("task_exterminate_papyrus_text", ExterminateFoodBonus, ExterminateProductBonus, ExterminateDuration) + LocalizationManager.Get("tooltip_stop_production_text");
				p.Effect = () => new ExterminateTaskEffect("task_papyrus_name");

			});

	}

	public override TaskTemplateSourceState GetState(){
		return new TaskTemplateSourceState(this);
	}

	public override void SetState(TaskTemplateSourceState state){
	}

}
