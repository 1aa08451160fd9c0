/*
 * Defines an endless, workerless task for river cells that adds ProductivityBonus of the
 * BonusResourceType resource through a modifier. It also offers a worship ability that
 * exterminates the task and calls SteamWrapper.SetAchievement. The same two constants feed both
 * the description text and the modifier, so the shown income and the applied bonus stay in step.
 * There is no per-instance data, so the state hooks carry nothing.
 */
using Facebook.Unity;
using System;
using System.Collections.Generic;

public class RiverGodTaskTemplate : TaskTemplateSource {

	public const Single ProductivityBonus = 1;
	public const Single AuthorityWorshipBonus = 1;
	public const String BonusResourceType = "authority";

	public override TaskTemplate CreateTemplate(){

		return TaskTemplateSource.Template.Name("task_rivergod_name")
			.DynamicText((ctx, cell) => LocalizationManager.Get("task_rivergod_text", Global.GetIncomePerTurnString(ProductivityBonus, BonusResourceType)))
			.AssignRule((TaskAssignRule.Parameters p) => {
				p.WorkerRequired = false;
				// Blocks assignment to a cell that already holds this task, so the bonus cannot
				// stack on one river cell.
				p.Condition = (CellTask task, CellContext cell) => !cell.HasTask("task_rivergod_name") && cell.CellLandscape.ID == "h_river";
			})
			.WithParameters((TaskParameters p) => {

				p.Endless = true;
				p.TaskIconId = "icon_narmer";
				p.TaskBackgroundId = "work_green";

			})
		    .TriggeredAbility((TriggeredAbilityParameters p) => {
				p.Effect = () => new ChangeModifierModifiersEffect("task_rivergod_name", new Dictionary<String, TaskPriceModifiers>{
					{ BonusResourceType, new TaskPriceModifiers {AddModifier = ProductivityBonus}},
				}, new List<string> { "cells" } ); // Обнулится, когда мы поменяем тезку (задачу "Река").
				p.AddTimingRule(new DefaultExpiredOnAssign());

			})
			.ActivatedAbility((ActivatedAbilityParameters p) => {

				p.Name = "ability_worship_rivergod_name";
				p.DynamicText = context=> LocalizationManager.Get("task_worship_rivergod_text", Global.GetIncomePerTurnString(ProductivityBonus, BonusResourceType)) + LocalizationManager.Get("tooltip_stop_production_text");
				// CompoundEffect bundles the exterminate effect with a resolve callback, so the
				// achievement call belongs to the same ability effect.
				p.Effect = () => new CompoundEffect(new ExterminateTaskEffect("task_rivergod_name"), new ActionOnResolveEffect(() => 
				{
					SteamWrapper.SetAchievement("EVENT_RIVERGOD");
				}));

			});

	}

	public override TaskTemplateSourceState GetState() {
		return new TaskTemplateSourceState(this);
	}

	public override void SetState(TaskTemplateSourceState state){
	}

}
