/*
 * Defines an endless, workerless task that adds FoodModifier food to cells while it stands; an
 * improvement can cancel it, which sends a red notification. An activated ability exterminates it.
 * In this file FoodBonus and ExterminateDuration reach only its tooltip text, since the effect
 * gets just the task name. There is no instance state.
 */
using Facebook.Unity;
using System;
using System.Collections.Generic;

public class WildCerealsTaskTemplate : TaskTemplateSource 
{

	public const Single FoodModifier = 0.2f;
	public const Single FoodBonus = 8; //Exterminate food bonus
	public const Int32 ExterminateDuration = 4;

	public override TaskTemplate CreateTemplate(){

		return TaskTemplateSource.Template.Name("task_wildcereals_name")
			.DynamicText((ctx, cell) => LocalizationManager.Get("task_wildcereals_text", FoodModifier.ToString("0.#")))
			.AssignRule((TaskAssignRule.Parameters p) => {
				p.WorkerRequired = false;
			})
			.WithParameters((TaskParameters p) => {

				p.Endless = true;
				p.CancelableWhenEmpty = false;
				p.CancelableByImprovement = true;
				p.TaskIconId = "icon_spike";
				p.TaskBackgroundId = "work_green";

			})
			.CancelRule(p => p.Effect = () => new SendNotificationEffect(LocalizationManager.Get("task_simple_improvement_canceled_text", LocalizationManager.Get("task_wildcereals_name")), "icon_spike", "menu_red"))
			.TriggeredAbility((TriggeredAbilityParameters p) => {
				p.Text = "Даёт +0.2 food в ход на рабочего.";
				// Only food is changed, on the "cells" target list.
				p.Effect = () => new ChangeModifierModifiersEffect("task_wildcereals_name", new Dictionary<string, TaskPriceModifiers> {
					{"food", new TaskPriceModifiers{AddModifier = FoodModifier}}
				}, new List<string> { "cells" });
				p.AddTimingRule(new DefaultExpiredOnAssign());
			})
			.ActivatedAbility((ActivatedAbilityParameters p) => {
				p.Name = "ability_exterminate_wildcereals_name";
				p.DynamicText = context => LocalizationManager.Get("task_exterminate_wildcereals_text", FoodBonus, ExterminateDuration) + LocalizationManager.Get("tooltip_stop_production_text");
				p.Effect = () => new ExterminateTaskEffect("task_wildcereals_name");
			});
	}

	public override TaskTemplateSourceState GetState(){
		return new TaskTemplateSourceState(this);
	}

	public override void SetState(TaskTemplateSourceState state){
	}

}
