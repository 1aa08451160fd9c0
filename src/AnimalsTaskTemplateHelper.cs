/*
 * Shared builders for animal tasks. Each ability method fills an activated or triggered ability
 * parameter object with a name, availability and visibility conditions, a tooltip lambda and an
 * effect factory, so an animal template only passes its task name, icon and numbers. The lambdas
 * read live game state through GameContext.Current when they run, not when the ability is built.
 * Besides the builders, the class refreshes animal cells when food crosses 10, picks a random
 * complexity and counts domesticated animal tasks across the city or on one cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AnimalsTaskTemplateHelper
{
	public const int AttackGoodAnimalChance = 40;
	public const int AttackBadAnimalChance = 30;
	public const float FeedAnimalCost = 10f;
	public const float DomesticateAnimalCost = 10f;
	public const string DomesticationBonusResourceType = "authority";
	public const string WorshipBonusResourceType = "authority";

	/// <summary>
	/// Last food value that crossed the 10 threshold. It starts at 0, so the first call with a
	/// value above 10 goes on to refresh cells.
	/// </summary>
	private static float _prevFoodValue;

	/// 	PRODUCTION 
	///

    public static float GetPredatorsKilledProductBonus()
    {
        // Returns 5 when the start_land_hell bonus is selected, otherwise 8.
        return GameContext.Current.Bonuses["start_land_hell"].Selected ? 5f : 8f;

    } 

	/// Attack Ability ///

	public static void AttackAbility(
		ActivatedAbilityParameters p, string taskName, string animalName,
		string abilityTooltipKey, string tooltipTextKey, string attackCompletedText, string iconId,
		float foodBonus, int attackChance,
		float productBonus = 0f)
	{
		p.Name = "ability_attack_animal_name";
		p.Condition = context => context.WorkersCount > 0;

 
		p.DynamicText = (IEffectSource source) =>
		{ 
			// Food takes precedence: a positive foodBonus is shown as food income, otherwise a
			// positive productBonus is shown as production, otherwise no income text appears.
			string foodBonusText = foodBonus > 0f ? Global.GetIncomeOneTimeIfSuccessString(foodBonus, new string[] { "food" }) : (productBonus > 0f ? Global.GetIncomeOneTimeIfSuccessString(productBonus, new string[] { "production" }) : string.Empty);

			string additionalChances = AnimalAttackTaskTemplate.GetAnimalAttackAdditionalChance();

			int animalAttackChance = attackChance;

			return LocalizationManager.Get(abilityTooltipKey,
				Global.GetColorByValue(animalAttackChance, true),
				animalAttackChance, additionalChances, foodBonusText,
				LocalizationManager.Get("tooltip_stop_production_text"));
		};

		// Fishing tasks get the fishing animation and every other animal gets the hunting one.
		string workerAnimation = taskName == "task_fish_name" ? "work_man_fishing" : "work_man_hunting";

        // The factory builds a new effect on each call and passes the same attackChance that the
        // tooltip displays.
        p.Effect = () => new AnimalAttackEffect(
			attackChance, foodBonus, productBonus, "task_attack_animal_name", taskName,
			tooltipTextKey, attackCompletedText, iconId, workerAnimation);
	}

	/// Worship Ability ///

	public static void WorshipAbility(
		ActivatedAbilityParameters p, string taskName, string animalName, string iconId, bool badAnimal)
	{
		p.Name = "ability_worship_animal_name";
		// Needs at least one worker and the tutorial animal lock to be off. When the lock is on,
		// the tooltip below adds the disabled text.
		p.Condition = context => context.WorkersCount > 0 && !LockedByTutorial();
		p.DynamicText = (IEffectSource source) =>
		{
			string coloredAction = LocalizationManager.Get("ability_animals_worship_start_tooltip_header_text");
			string text = LocalizationManager.Get("ability_animals_worship_start_generic_tooltip_text",
				coloredAction,
				WorshipAnimalTemplate.WorshipBonusPerTurn.ToString(),
				WorshipAnimalTemplate.RelationPerTurn.ToString());

			text += LocalizationManager.Get("tooltip_stop_production_text");

			if (LockedByTutorial())
			{
				text += LocalizationManager.Get("tooltip_action_disabled_text");
			}
			return text;
		};
		// Shown only while the animal task exists on the cell and is still undomesticated.
		p.VisibleCondition = context =>
		{
			var task = context.FindTask(taskName);
			if(task == null)
			{
				return false;
			}
			return task.Has().DomesticatedStateIn("domesticated_false");
		};
		p.Effect = () => new WorshipTaskEffect(taskName, "task_animal_worshipped_name", animalName, iconId, badAnimal);
	}
	 
	/// <summary>
	/// True only when tutorial mode and the AnimalsLocked flag are both set in the globals event
	/// store.
	/// </summary>
	private static bool LockedByTutorial()
	{
		return GameContext.Current.Events["globals"].Get<bool>("tutorial_mode") &&
			GameContext.Current.Events["globals"].Get<bool>("AnimalsLocked");
	}

	/// Feed Ability ///

	public static void FeedAbility(
		ActivatedAbilityParameters p, string taskName, string animalName, string iconId)
	{
		p.Name = "ability_feed_animal_name";
		// Requires a worker, an animal not yet bound to the city, at least 10 food and no tutorial
		// lock. The tooltip repeats the food check at the same threshold, so a disabled button
		// comes with its reason.
		p.Condition = context => context.WorkersCount > 0 
			&& context.FindTask(taskName).Has().CityBindedStateIn("cityBinded_false")
			&& GameContext.Current.ResourcesContext["food"].Count >= DomesticateAnimalCost && !LockedByTutorial();
        p.DynamicText = (IEffectSource source) =>
		{
			string coloredAnimalName = LocalizationManager.Get("ability_animal_feed_header_text", LocalizationManager.Get(animalName));
			string text = LocalizationManager.Get("ability_animals_feed_text",
				coloredAnimalName,
				Global.GetExpensesOneTimeString(FeedAnimalCost, new[] { "food" }));

			if (GameContext.Current.ResourcesContext["food"].Count < DomesticateAnimalCost)
			{
				text += LocalizationManager.Get("ability_notenoughtfood_tooltip_text", DomesticateAnimalCost);
			}

			if (LockedByTutorial())
			{
				text += LocalizationManager.Get("tooltip_action_disabled_text");
			}

			return text;
		};
        // Hidden for endless versions of the task.
        p.VisibleCondition = context => !context.FindTask(taskName).Endless;
		// Applies the feeding and also posts a green notification that names the animal.
		p.Effect = () => new CompoundEffect(new FeedAnimalTaskEffect(taskName),
			new SendNotificationEffect(
				LocalizationManager.Get("task_animal_relation_feed_notification_text", LocalizationManager.Get(animalName)), iconId,
				"menu_green"));
	}

	/// Domesticate Ability ///

	public static void DomesticateAbility(
		ActivatedAbilityParameters p, string taskName, string animalName, string iconId, float authorityModifierBonus, bool predator = false)
	{
		// Fixed domestication amount passed to the effect. It is separate from
		// authorityModifierBonus.
		int domesticatedBonus = 20;
		p.Name = "ability_domesticate_animal_name";
		// Relationship must be above 99.99, so 100 passes and 99.9 does not. Domesticated must be
		// below 50, the same limit that decides visibility.
		p.Condition = context => context.WorkersCount > 0 
			&& GameContext.Current.ResourcesContext["food"].Count >= DomesticateAnimalCost 
			&& context.FindTask(taskName).GetCharacteristic(CharacteristicType.Relationship) > 99.99f
			&& context.FindTask(taskName).GetCharacteristic(CharacteristicType.Domesticated) < 50;
		p.DynamicText = (IEffectSource source) =>
		{
			string coloredName = LocalizationManager.Get("ability_animal_domesticate_header_text", LocalizationManager.Get(animalName));
			string textKey = predator ? "ability_animals_domesticate_predators_text" : "ability_animals_domesticate_text";
			string text = LocalizationManager.Get(textKey,
				coloredName,
				Global.GetExpensesOneTimeString(DomesticateAnimalCost, new[] { "food" }),
				authorityModifierBonus.ToString("0.#"));

			if (source.Cell.FindTask(taskName).GetCharacteristic(CharacteristicType.Relationship) < 100.0f)
			{
				text += LocalizationManager.Get("tooltip_relations_requrement_text");
			}

			if (GameContext.Current.ResourcesContext["food"].Count < DomesticateAnimalCost)
			{
				text += LocalizationManager.Get("ability_notenoughtfood_tooltip_text", DomesticateAnimalCost);
			}

			return text;
		};
		p.VisibleCondition = context => context.FindTask(taskName).GetCharacteristic(CharacteristicType.Domesticated) < 50;
		// Domesticating also removes any worship task on the cell, with empty notification text
		// and the gray style.
		p.Effect = () => new CompoundEffect(
			new DomesticateTaskEffect(taskName, domesticatedBonus, iconId, authorityModifierBonus, DomesticateAnimalCost),
			new RemoveTaskEffect("task_animal_worshipped_name", null, true,
				string.Empty, string.Empty, "menu_gray", false));
	}

	/// Migrate Ability ///

	public static void MigrateAbility<T>(
		TriggeredAbilityParameters p, string taskName, string iconId, string animalKey, Func<CellContext, bool> filter = null) where T : TaskTemplateSource, new()
	{
		// Fires only while the animal task exists and is undomesticated, and the cell has built or
		// in-progress improvements or a fire task.
		p.Condition = context =>
				{
					var task = context.FindTask(taskName);
					if(task == null)
					{
						return false;
					}
					return (context.HasBuildedImprovementsOrInprogress() || context.FindTask("task_fire_name") != null) && task.Has().DomesticatedStateIn("domesticated_false");
				};
		// Candidates are the cells GetConnectedCells returns for distance 1. A candidate is kept
		// only if it is explored, has no improvements and no fire, and passes the optional filter.
		// A null filter accepts every cell.
		p.TargetSelector.From(cell => GameContext.Current.GetConnectedCells(cell.ID, 1)
			.Select(x => GameContext.Current.City.Cells[x.Key])
			.Where(x => !x.HasBuildedImprovementsOrInprogress() && (filter ?? (_ => true)).Invoke(x) && x.IsExplored && x.FindTask("task_fire_name") == null)
			.Cast<ITarget>());

		// A target that already holds this animal task is skipped.
		p.TargetSelector.ForEffect(trg => trg.Has.NoTask(taskName));
        p.Effect = () => new AnimalFindAnotherCellEffect<T>(taskName, iconId, "menu_red", animalKey);
		p.AddTimingRule(new DefaultExpiredEveryTurn());
	}

	/// <summary>
	/// Predator variant. It triggers on a society or a fire on the cell instead of improvements.
	/// Targets only need to lack a society and fire and pass the filter; there is no explored
	/// check.
	/// </summary>
	public static void PredatorMigrateAbility<T>(
		TriggeredAbilityParameters p, string taskName, string iconId, string animalKey, Func<CellContext, bool> filter = null) where T : TaskTemplateSource, new()
	{
		p.Condition = context =>
				{
					var task = context.FindTask(taskName);
					if(task == null)
					{
						return false;
					}
					return (context.HasSociety || context.FindTask("task_fire_name") != null) && task.Has().DomesticatedStateIn("domesticated_false");
				};

		p.TargetSelector.From(cell => GameContext.Current.GetConnectedCells(cell.ID, 1)
			.Select(x => GameContext.Current.City.Cells[x.Key])
			.Where(x => x.FindTask("task_fire_name") == null && !x.HasSociety && (filter ?? (_ => true)).Invoke(x))
			.Cast<ITarget>());
		p.TargetSelector.ForEffect(trg => trg.Has.NoTask(taskName));
        p.Effect = () => new AnimalFindAnotherCellEffect<T>(taskName, iconId, "menu_red", animalKey);
		p.AddTimingRule(new DefaultExpiredEveryTurn());
	}
    /// <summary>
    /// Refreshes only when food crosses 10. For example, 12 to 15 returns early, while 12 to 8
    /// stores 8 and notifies. A value of exactly 10 fails both strict tests, so it always goes
    /// through.
    /// </summary>
    public static void OnFoodChanged(float newValue)
    {
        if (_prevFoodValue > 10f && newValue > 10f || _prevFoodValue < 10f && newValue < 10f)
        {
            return;
        }

        _prevFoodValue = newValue;

        // Only explored cells that have an animal task assigned are notified of the change.
        var cells = GameContext.Current.City.Cells.Values.Where(c => c.IsExplored && c.AnyAnimalTaskAssigned()).ToArray();

        foreach (var item in cells)
        {
            item.NotifySubscribers();
        }
    }

	public static int GetRandomComplexity()
	{
		// Unity's integer Range excludes the upper bound, so the result is 10 to 30 inclusive.
		return UnityEngine.Random.Range(10, 31);
	}

	/// <summary>
	/// True only when each of the eight animal task types is domesticated in at least one cell.
	/// </summary>
	public static bool AllAnimalsAreDomesticated()
	{
		var animals = new List<string> {
			"task_antelope_name", "task_birds_name", "task_crocodile_name", "task_fish_name",
			"task_hippo_name", "task_hyenas_name", "task_lion_name", "task_urus_name"
		};

		var animalsDomesticated = 0;

		foreach(var a in animals)
		{
			foreach(var cell in GameContext.Current.City.Cells.Values)
			{
				var context = cell.FindTask(a);

				if(context != null && context.Has().DomesticatedStateIn("domesticated_true"))
				{
					animalsDomesticated += 1;
					// The break counts each type once, even if several cells hold it domesticated.
					break;
				}
			}
		}

		return animalsDomesticated == animals.Count;
	}

	/// <summary>
	/// Counts how many of the same eight animal types are domesticated on this one cell, from 0 to
	/// 8.
	/// </summary>
	public static int CountDomesticatedAnimals(CellContext cell)
	{
		var animals = new List<string> {
			"task_antelope_name", "task_birds_name", "task_crocodile_name", "task_fish_name",
			"task_hippo_name", "task_hyenas_name", "task_lion_name", "task_urus_name"
		};

		var animalsDomesticated = 0;

		foreach (var a in animals)
		{
			var context = cell.FindTask(a);

			if (context != null && context.Has().DomesticatedStateIn("domesticated_true"))
			{
				animalsDomesticated += 1;
			}
		} 

		return animalsDomesticated;
	}
}
