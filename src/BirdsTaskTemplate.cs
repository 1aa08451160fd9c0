/*
 * Defines the bird animal task as one TaskTemplate built by chained builder calls. The calls set a
 * tooltip rebuilt on each request, complexity 20, three characteristics, display parameters,
 * triggered abilities and player abilities. The tooltip and the food modifier ability both take
 * their food value from GetFoodBonusValue, which maps the relationship state to a fraction.
 * Migration, attack, worship, domestication and feeding come from AnimalsTaskTemplateHelper, which
 * gets this task's names, icon, bonuses and a shore landscape check. No per-instance state is
 * saved or restored.
 */
using System;
using System.Collections.Generic;

public class BirdsTaskTemplate : TaskTemplateSource
{
	public const string TaskName = "task_birds_name";
	private const float DomesticatedBonus = 0.4f;
	private const float FoodBonus = 10f;
	 public const string IconId = "icon_goose";

	public override TaskTemplate CreateTemplate()
	{
		return Template.Name(TaskName)
			.DynamicText((ctx, cell) =>
			{
				var task = cell.FindTask(TaskName);

				var isDomesticated = task.Has().DomesticatedStateIn("domesticated_true");

				// The same fraction the food modifier ability applies, e.g. 0.2 while the
				// relationship is distrustful.
				float productBonus = GetFoodBonusValue(ctx);
				float relPoints = ctx.GetCharacteristic(CharacteristicType.Relationship);
				string color = Global.GetColorByValue(relPoints);
				string bonus = isDomesticated ? Global.GetIncomePerTurnString(DomesticatedBonus, "authority") + "\n" : string.Empty;
				string domesticatedTooltip = isDomesticated ? LocalizationManager.Get("animals_domesticated_tooltip_text") : string.Empty;
				// When not domesticated, both parts are empty and bonus becomes a lone line break,
				// which keeps the localized text's layout; when domesticated, bonus keeps its own
				// trailing break.
				bonus = string.IsNullOrEmpty(bonus + domesticatedTooltip) ? "\n" : bonus;
				// Endless tasks show no countdown; otherwise remaining turns are complexity minus
				// progress, e.g. 20 - 5 = 15.
				string turnsLeft = task.Endless ? string.Empty : LocalizationManager.Get("turns_left_text", ctx.Complexity - ctx.Progress);

				return LocalizationManager.Get(
					"task_birds_text",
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
			.TriggeredAbility(p => AnimalsTaskTemplateHelper.MigrateAbility<BirdsTaskTemplate>(p, TaskName, IconId, TaskName, 
				context => context.CellLandscape.ID == "h_shore"))
			.TriggeredAbility(p =>
			{
				p.Text = "baf = +PropertyCurrent для ресурсов PropertyCurrent";
				// Puts GetFoodBonusValue of the cell's bird task into the food entry's AddModifier
				// for the cells group. A null result from FindTask gives 0 through the null check.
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
			.ActivatedAbility(p => AnimalsTaskTemplateHelper.AttackAbility(p, TaskName, TaskName, "ability_attack_birds_start_text", "task_attack_birds_text",
				LocalizationManager.Get("task_attack_birds_completed_text", FoodBonus),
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
	/// Aggressive is checked before distrustful, so it decides if both states match; any other
	/// state gives 0.3.
	/// </summary>
	private float GetFoodBonusValue(CellTaskContext ctx)
	{
		if (ctx == null)
			return 0f;

		if (ctx.Has().RelationshipStateIn("relationship_aggressive"))
			return 0.1f;

		if (ctx.Has().RelationshipStateIn("relationship_distrustful"))
			return 0.2f;

		return 0.3f;
	}
}
