/*
 * Defines the fish animal task as one TaskTemplate built by chained builder calls: a tooltip
 * rebuilt on each request, complexity 20, three characteristics, display parameters, triggered
 * abilities and player abilities. GetFoodBonusValue turns the relationship state into the food
 * fraction. Both the tooltip and the food modifier ability use it. The shared migration, attack,
 * worship, domestication and feeding abilities come from AnimalsTaskTemplateHelper, with a river
 * landscape check for migration. No per-instance state is saved or restored.
 */
using System;
using System.Collections.Generic;

public class FishTaskTemplate : TaskTemplateSource
{
	public const string TaskName = "task_fish_name";
	private const float DomesticatedBonus = 0.4f;
	private const float FoodBonus = 10f;
	private const string IconId = "icon_fish";

	public override TaskTemplate CreateTemplate()
	{
		return Template.Name(TaskName)
			.DynamicText((ctx, cell) =>
			{
				var task = cell.FindTask(TaskName);

				var isDomesticated = task.Has().DomesticatedStateIn("domesticated_true");

				// The same fraction the food modifier ability applies, e.g. 0.3 while the
				// relationship is distrustful.
				float productBonus = GetFoodBonusValue(ctx);
				float relPoints = ctx.GetCharacteristic(CharacteristicType.Relationship);
				string color = Global.GetColorByValue(relPoints);
				string bonus = isDomesticated ? Global.GetIncomePerTurnString(DomesticatedBonus, "authority") + "\n" : string.Empty;
				string domesticatedTooltip = isDomesticated ? LocalizationManager.Get("animals_domesticated_tooltip_text") : string.Empty;
				// Not domesticated means both parts are empty, so bonus becomes a single line
				// break to keep the localized layout.
				bonus = string.IsNullOrEmpty(bonus + domesticatedTooltip) ? "\n" : bonus;
				
				// Endless tasks show no countdown; otherwise remaining turns are complexity minus
				// progress, e.g. 20 - 8 = 12.
				string turnsLeft = task.Endless ? string.Empty : LocalizationManager.Get("turns_left_text", ctx.Complexity - ctx.Progress);

				return LocalizationManager.Get(
					"task_fish_text",
					productBonus.ToString(),
					bonus,
					color,
					relPoints,
					ctx.GetCharacteristicState(CharacteristicType.Relationship).Trim(),
					domesticatedTooltip,
					turnsLeft);
			})
			.Complexity(20)
			.Characteristics(
				CharacteristicType.Relationship, 
				CharacteristicType.Domesticated,
				CharacteristicType.CityBinded)
			.WithParameters(p =>
			{
				p.TaskIconId = IconId;
				p.TaskBackgroundId = "work_green";
				p.CancelableByImprovement = true;
			})
			.AssignRule(p =>
			{
				p.WorkerRequired = false;
			})
			.TriggeredAbility(p =>
			{
				// No condition or timing is set on this ability here; when it fires, it removes
				// the task with the failed-migration notification.
				p.Effect = () => new RemoveTaskEffect(
					TaskName,
					notification: LocalizationManager.Get("effect_animals_migration_failed_text", LocalizationManager.Get(TaskName)),
					iconId: IconId,
					iconBackground: "menu_red");
			})
			.TriggeredAbility(p => AnimalsTaskTemplateHelper.MigrateAbility<FishTaskTemplate>(p, TaskName, IconId, TaskName, 
				cell => cell.CellLandscape.ID == "h_river"))
			.TriggeredAbility(p =>
			{
				p.Text = "baf = +PropertyCurrent для ресурсов PropertyCurrent";
				// Puts GetFoodBonusValue of the cell's fish task into the food entry's AddModifier
				// for the cells group; a null task gives 0.
				p.Effect = () => new ChangeModifierModifiersEffect(TaskName, ctx =>
				{
					var task = ctx.FindTask(TaskName);
					return new Dictionary<string, TaskPriceModifiers>()
					{
						{ "food", new TaskPriceModifiers() { AddModifier = GetFoodBonusValue(task) } }
					};
				}, new List<string>() { "cells" });
				p.TimingRules.Add(new DefaultExpiredOnSourceChanged());
			})
			.ActivatedAbility(p => AnimalsTaskTemplateHelper.AttackAbility(p, TaskName, TaskName, "ability_attack_fish_start_text", "task_attack_fish_text",
				LocalizationManager.Get("task_attack_fish_completed_text", FoodBonus),
				IconId, FoodBonus, attackChance: 40))
			.ActivatedAbility(p => AnimalsTaskTemplateHelper.WorshipAbility(p, TaskName, TaskName, IconId, false))
			.ActivatedAbility(p => AnimalsTaskTemplateHelper.DomesticateAbility(p, TaskName, TaskName, IconId, DomesticatedBonus))
			.ActivatedAbility(p => AnimalsTaskTemplateHelper.FeedAbility(p, TaskName, TaskName, IconId));
	}

	public override TaskTemplateSourceState GetState()
	{
		return new TaskTemplateSourceState(this);
	}

	public override void SetState(TaskTemplateSourceState state)
	{
	}

	/// <summary>
	/// Aggressive gives 0.2, distrustful 0.3, null 0; any other state returns DomesticatedBonus,
	/// 0.4, whether or not the fish are domesticated.
	/// </summary>
	private float GetFoodBonusValue(CellTaskContext ctx)
	{
		if (ctx == null)
			return 0f;

		if (ctx.Has().RelationshipStateIn("relationship_aggressive"))
			return 0.2f;

		if (ctx.Has().RelationshipStateIn("relationship_distrustful"))
			return 0.3f;

		return DomesticatedBonus;
	}
}
