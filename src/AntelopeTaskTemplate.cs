/*
 * Defines the antelope animal task. It has a tooltip with food yield, relationship and
 * domestication, plus abilities for removal on failed migration, a food modifier on cells and
 * migration away from improved land, alongside the shared attack, worship, domesticate and feed
 * actions. Food yield comes from GetFoodBonusValue, which both the tooltip and the modifier use,
 * so the shown and applied amounts follow the same relationship rule. The template keeps no
 * instance state to save.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AntelopeTaskTemplate : TaskTemplateSource
{
	public const string TaskName = "task_antelope_name";
	/// <summary>
	/// Authority per turn once domesticated. It is also the food yield at the best relationship
	/// state.
	/// </summary>
	private const float DomesticatedBonus = 0.4f;
	private const float FoodBonus = 10f;
	public const string IconId = "icon_antelope";

	public AntelopeTaskTemplate()
	{
			
	}

	public override TaskTemplate CreateTemplate()
	{
		return Template.Name(TaskName)
			.DynamicText((ctx, cell) =>
			{
                var currentTask = cell.FindTask(TaskName);
				float food = GetFoodBonusValue(ctx);
				bool domesticated = currentTask.Has().DomesticatedStateIn("domesticated_true");
				float relation = ctx.GetCharacteristic(CharacteristicType.Relationship);
				var relationColor = Global.GetColorByValue(relation, true);
				var authority = domesticated ? Global.GetIncomePerTurnString(DomesticatedBonus, "authority") + "\n" : string.Empty;
				var domesticationTooltip = domesticated ? LocalizationManager.Get("animals_domesticated_tooltip_text") : string.Empty;
				// When the animal is not domesticated, both parts are empty and a lone newline is
				// used instead.
				authority = string.IsNullOrEmpty((authority + domesticationTooltip)) ? "\n" : authority;
				// Endless tasks show no countdown. Otherwise, for example, complexity 20 and
				// progress 5 show 15 turns left.
				var turnsLeft = currentTask.Endless ? string.Empty : LocalizationManager.Get("turns_left_text", ctx.Complexity - ctx.Progress);
				return LocalizationManager.Get("task_antelope_text",
					food.ToString(), authority, relationColor, relation, ctx.GetCharacteristicState(CharacteristicType.Relationship).Trim(), domesticationTooltip, turnsLeft);
			})
			.Complexity(20)
			.Characteristics(CharacteristicType.Relationship, CharacteristicType.Domesticated, CharacteristicType.CityBinded)
			.WithParameters(p =>
			{
				p.TaskIconId = IconId;
				p.TaskBackgroundId = "work_green";
				p.CancelableByImprovement = true;
			})
			.AssignRule(p => p.WorkerRequired = false)
			.TriggeredAbility(p =>
			{
				// Removes the task and shows a red failed-migration notification.
				p.Effect = () =>
					new RemoveTaskEffect(TaskName, null, true,
						LocalizationManager.Get("effect_animals_migration_failed_text", LocalizationManager.Get(TaskName)), IconId, "menu_red",
						false);
			})
			.TriggeredAbility(p =>
			{
				p.Text = "baf = +PropertyCurrent для ресурсов PropertyCurrent";
				p.Effect = () =>
				new ChangeModifierModifiersEffect(
					TaskName,
					ctx =>
					{
                        var currentTask = ctx.FindTask(TaskName);
						var dict = new Dictionary<string, TaskPriceModifiers>();
						// Recomputes the food add-modifier from the current task's relationship
						// each time the lambda runs.
						dict.Add("food", new TaskPriceModifiers() { AddModifier = GetFoodBonusValue(currentTask) });
                        return dict;
					},
					new List<string> { "cells" }
				);

				p.TimingRules.Add(new DefaultExpiredOnSourceChanged());
			})
			.TriggeredAbility(p =>
			{
				// River landscape cells are excluded as migration targets.
				AnimalsTaskTemplateHelper.MigrateAbility<AntelopeTaskTemplate>(p, TaskName, IconId, TaskName, cell => cell.CellLandscape.ID != "h_river");
			})
			.ActivatedAbility(p =>
			{
				// An attack chance of 40 equals AttackGoodAnimalChance. The completion text embeds
				// the food bonus of 10.
				AnimalsTaskTemplateHelper.AttackAbility(
					p, TaskName, TaskName, "ability_attack_antelope_start_text", "task_attack_antelope_text",
					LocalizationManager.Get("task_attack_antelope_completed_text", FoodBonus), IconId, FoodBonus, 40);
			})
			.ActivatedAbility(p =>
			{
				AnimalsTaskTemplateHelper.WorshipAbility(p, TaskName, TaskName, IconId, false);
			})
			.ActivatedAbility(p =>
			{
				AnimalsTaskTemplateHelper.DomesticateAbility(p, TaskName, TaskName, IconId, DomesticatedBonus);
			})
			.ActivatedAbility(p =>
			{
				AnimalsTaskTemplateHelper.FeedAbility(p, TaskName, TaskName, IconId);
			});
	}

	/// <summary>
	/// A null task gives 0. Aggressive gives 0.2, distrustful gives 0.3, and any other relationship
	/// state gives 0.4.
	/// </summary>
	private float GetFoodBonusValue(CellTaskContext ctx)
	{
		if(ctx == null)
		{
			return 0.0f;
		}

		if (ctx.Has().RelationshipStateIn("relationship_aggressive"))
		{
			return 0.2f;
		}
		else if (ctx.Has().RelationshipStateIn("relationship_distrustful"))
		{
			return 0.3f;
		}
		else
		{
			return DomesticatedBonus;
		}
	}

	/// <summary>
	/// Saves no variables because the template has no instance fields, so SetState has nothing to
	/// restore.
	/// </summary>
	public override TaskTemplateSourceState GetState()
	{
		var state = new TaskTemplateSourceState(this);
		return state;
	}

	public override void SetState(TaskTemplateSourceState state)
	{

	}
}
