/*
 * Defines a wild cattle task with relationship, domesticated and city-bound characteristics and
 * complexity 20. Its triggered abilities remove the task with a migration-failed notice, migrate
 * it to non-river cells, and add a food modifier to cells. That food modifier is recomputed from
 * the current relationship. The attack, worship, domesticate and feed abilities are delegated to
 * AnimalsTaskTemplateHelper.
 */
using System.Collections.Generic;

public class UrusTaskTemplate : TaskTemplateSource {
	public const string TaskName = "task_urus_name";
	private const float DomesticatedBonus = 0.4f;
	private const float FoodBonus = 10;
	private const string IconId = "icon_cattle";
	public override TaskTemplate CreateTemplate() {
		return Template.Name(TaskName)
			.DynamicText((ctx, cell) => {
				// The domesticated state and the Endless flag come from the task found on the
				// cell, while characteristics come from ctx.
				var ctx2 = cell.FindTask(TaskName);
				var foodBonus = GetFoodBonusValue(ctx);
				var rel = ctx.GetCharacteristic(CharacteristicType.Relationship);
				var relColor = Global.GetColorByValue(rel, true);
				var isDomesticated = ctx2.Has().DomesticatedStateIn("domesticated_true");
				var isDomesticatedStr = isDomesticated ? Global.GetIncomePerTurnString(DomesticatedBonus, "authority") + "\n" : string.Empty;
				var domesticatedToolTip = isDomesticated ? LocalizationManager.Get("animals_domesticated_tooltip_text") : string.Empty;
				// When not domesticated, both parts are empty and a newline is substituted so the
				// text template keeps its line layout.
				isDomesticatedStr = string.IsNullOrEmpty(isDomesticatedStr + domesticatedToolTip)
					? "\n"
					: isDomesticatedStr;
				// Endless tasks show no countdown; otherwise the countdown is Complexity -
				// Progress, e.g. 20 - 5 = 15.
				var turns = ctx2.Endless
					? string.Empty
					: LocalizationManager.Get("turns_left_text", ctx.Complexity - ctx.Progress);
				return LocalizationManager.Get("task_urus_text", foodBonus.ToString(), isDomesticatedStr,
					relColor, rel, ctx.GetCharacteristicState(CharacteristicType.Relationship).Trim(),
					domesticatedToolTip, turns);
			})
			.Complexity(20)
			.Characteristics(CharacteristicType.Relationship, CharacteristicType.Domesticated,
				CharacteristicType.CityBinded)
			.AssignRule(p => {
				p.WorkerRequired = false;
			})
			.WithParameters(p => {
				p.TaskIconId = IconId;
				p.TaskBackgroundId = "work_green";
				p.CancelableByImprovement = true;
			})
			.TriggeredAbility(p => {
				p.Effect = () => new RemoveTaskEffect(TaskName, null, true,
					LocalizationManager.Get("effect_animals_migration_failed_text", LocalizationManager.Get(TaskName)),
					IconId, "menu_red", false);
			})
			.TriggeredAbility(p => {
				AnimalsTaskTemplateHelper.MigrateAbility<UrusTaskTemplate>(p, TaskName, IconId, TaskName,
					cell => cell.CellLandscape.ID != "h_river");
			})
			.TriggeredAbility(p => {
				p.Text = "baf = +PropertyCurrent для ресурсов PropertyCurrent";
				// The modifier is built by a lambda from the current task context, so the food
				// bonus follows relationship changes instead of being fixed when the ability is
				// created.
				p.Effect = () => new ChangeModifierModifiersEffect(TaskName,
					ctx => {
						var taskCtx = ctx.FindTask(TaskName);
						return new Dictionary<string, TaskPriceModifiers>() {
								{ "food", new TaskPriceModifiers { AddModifier = GetFoodBonusValue(taskCtx) } }
							};
					}, new List<string> { "cells" });
				p.TimingRules.Add(new DefaultExpiredOnSourceChanged());
			})
			.ActivatedAbility(p => {
				// FoodBonus 10 is used both in the completion text and as the reward value,
				// keeping the two consistent.
				AnimalsTaskTemplateHelper.AttackAbility(p, TaskName, TaskName, "ability_attack_urus_start_text",
					"task_attack_urus_text", LocalizationManager.Get("task_attack_urus_completed_text",
						FoodBonus), IconId, FoodBonus, 40, 0f);
			})
			.ActivatedAbility(p => {
				AnimalsTaskTemplateHelper.WorshipAbility(p, TaskName, TaskName, IconId, false);
			})
			.ActivatedAbility(p => {
				AnimalsTaskTemplateHelper.DomesticateAbility(p, TaskName, TaskName, IconId, DomesticatedBonus, false);
			})
			.ActivatedAbility(p => {
				AnimalsTaskTemplateHelper.FeedAbility(p, TaskName, TaskName, IconId);
			});
	}

	public override TaskTemplateSourceState GetState() {
		return new TaskTemplateSourceState(this);
	}

	public override void SetState(TaskTemplateSourceState state) {}

	/// <summary>
	/// Returns 0 when there is no task context. Aggressive is checked before distrustful, and every
	/// other relationship state falls back to DomesticatedBonus, so the food bonus runs 0.2, then
	/// 0.3, then 0.4.
	/// </summary>
	private float GetFoodBonusValue(CellTaskContext ctx) {
		if(ctx == null) {
			return 0;
		}
		if(ctx.Has().RelationshipStateIn("relationship_aggressive")) {
			return 0.2f;
		}
		if(ctx.Has().RelationshipStateIn("relationship_distrustful")) {
			return 0.3f;
		}
		return DomesticatedBonus;
	}
}
