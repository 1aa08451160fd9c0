/*
 * Defines the crocodile predator task: a tooltip showing the chance of losing a worker and any
 * domestication income, with Danger among its characteristics. Its first triggered ability can
 * kill a worker near the crocodile. Other abilities add removal, river migration, and the attack,
 * worship, domestication and feeding abilities from AnimalsTaskTemplateHelper. Both the kill
 * condition and its target selector gather the crocodile's cell plus the cells connected at
 * distance 1 and look at their workers. The _firstTurn flag links that condition to GetState and
 * SetState, so a save and load keeps it.
 */
using System;
using System.Linq;

public class CrocodileTaskTemplate : TaskTemplateSource
{
	public const string TaskName = "task_crocodile_name";
	private const float DomesticatedBonus = 0.8f;
	private const float FoodBonus = 0f;
	/// <summary>
	/// Read from the helper on each access; CreateTemplate reads it twice, once for the
	/// completed-attack text and once as the attack's product bonus.
	/// </summary>
	public static float ProductBonus => AnimalsTaskTemplateHelper.GetPredatorsKilledProductBonus();
	public const string IconId = "icon_crocodile";

	public override TaskTemplate CreateTemplate()
	{
		return Template.Name(TaskName)
			.Complexity(20)
			.Characteristics(
				CharacteristicType.Relationship,
				CharacteristicType.CityBinded,
				CharacteristicType.Domesticated,
				CharacteristicType.Danger)
			.DynamicText((ctx, cell) =>
			{
				var task = cell.FindTask(TaskName);
				
				// Matches the kill condition's thresholds: full Danger when aggressive, half when
				// distrustful (Danger 40 gives 20), otherwise 0 and no attack line.
				float attackChance = 0;
				if (task.Has().RelationshipStateIn("relationship_aggressive"))
				{
					attackChance = ctx.GetCharacteristic(CharacteristicType.Danger);
				}
				if (task.Has().RelationshipStateIn("relationship_distrustful"))
				{
					attackChance = task.GetCharacteristic(CharacteristicType.Danger) * 0.5f;
				}
				string attackText = attackChance > 0 ? LocalizationManager.Get("tooltip_crocodiles_loose_worker_chance_text", attackChance) : string.Empty;

				var isDomesticated = task.Has().DomesticatedStateIn("domesticated_true");

				float relPoints = ctx.GetCharacteristic(CharacteristicType.Relationship);
				string color = Global.GetColorByValue(relPoints);
				string bonus = isDomesticated ? Global.GetIncomePerTurnString(DomesticatedBonus, "authority") + "\n" : string.Empty;

				string domesticatedTooltip = isDomesticated ? LocalizationManager.Get("animals_domesticated_tooltip_text") : string.Empty;
				// Exactly one of bonus and attackText ends with a line break. With neither, bonus
				// is the break. With an attack line but no domestication, bonus stays empty and
				// attackText gets the break.
				bonus = string.IsNullOrEmpty(attackText + bonus) ? "\n" : bonus;
				attackText = string.IsNullOrEmpty(bonus) ? attackText + "\n" : attackText;
				string turnsLeft = task.Endless ? string.Empty : LocalizationManager.Get("turns_left_text", ctx.Complexity - ctx.Progress);
				
				return LocalizationManager.Get(
					"task_crocodile_text",
					attackText, bonus, color, relPoints, 
					ctx.GetCharacteristicState(CharacteristicType.Relationship).Trim(),
					domesticatedTooltip,
					turnsLeft);
			})

			.AssignRule(p => p.WorkerRequired = false)

			.WithParameters(p =>
			{
				p.TaskIconId = IconId;
				p.TaskBackgroundId = "work_red";
				p.CancelableByImprovement = false;
			})
			.TriggeredAbility(p =>
			{
				// The first evaluation while the flag is set returns false and clears it, so no
				// attack can happen on that check.
				p.Condition = context =>
				{
					if (_firstTurn)
					{
						_firstTurn = false;
						return false;
					}

					if (!context.IsExplored)
						return false;

					var task = context.FindTask(TaskName);
					if (task == null)
						return false;

					// Workers in the crocodile's own cell or in any cell connected at distance 1
					// make an attack possible; without any, no roll is made.
					var neighbourCells = GameContext.Current.GetConnectedCells(context.ID, 1).Select(c => c.Key).ToList();
					neighbourCells.Add(context.ID);
					var cellContexts = neighbourCells.Select(x => GameContext.Current.City.Cells[x]);
					var hasWorkers = cellContexts.Any(x => x.WorkersCount > 0);

					if (!hasWorkers)
						return false;

					if (task.Has().RelationshipStateIn("relationship_aggressive"))
					{
						// The roll must fall below Danger; distrustful uses half, e.g. Danger 30
						// needs a roll below 15.
						return Global.Random(0, 101) < task.GetCharacteristic(CharacteristicType.Danger);
					}

					if (task.Has().RelationshipStateIn("relationship_distrustful"))
					{
						return Global.Random(0, 101) < task.GetCharacteristic(CharacteristicType.Danger) * 0.5f;
					}

					return false;
				};
				// The same neighbourhood, kept to cells that have workers.
				p.TargetSelector.From(cell =>
				{
					var neighbourCells = GameContext.Current.GetConnectedCells(cell.ID, 1).Select(c => c.Key).ToList();
					neighbourCells.Add(cell.ID);
					return
						neighbourCells.Select(x => GameContext.Current.City.Cells[x])
							.Where(x => x.WorkersCount > 0).Cast<ITarget>();
				});
				// Drops targets that hold this task, so workers in the crocodile's own cell can
				// enable the roll but are not chosen as victims.
				p.TargetSelector.ForEffect(trg => trg.Has.NoTask(TaskName));
				p.Effect = () => new DestroyWorkerEffect(1, true, false, false, 
					notification: LocalizationManager.Get("task_crocodile_attacked_text"),
					iconId: IconId,
					iconBackground: "menu_red");

				p.AddTimingRule(new DefaultExpiredEveryTurn(3));
			})
			.TriggeredAbility(p =>
			{
				p.Effect = () => 
					new RemoveTaskEffect(
						TaskName,
						notification: LocalizationManager.Get("effect_animals_migration_failed_text", LocalizationManager.Get(TaskName)),
						iconId: IconId,
						iconBackground: "menu_red");
			})
			.TriggeredAbility(p => AnimalsTaskTemplateHelper.PredatorMigrateAbility<CrocodileTaskTemplate>(p, TaskName, IconId, TaskName, 
				cell => cell.CellLandscape.ID == "h_river"))
			.ActivatedAbility(p => AnimalsTaskTemplateHelper.AttackAbility(p, TaskName, TaskName, "ability_attack_crocodile_start_text", "task_attack_crocodile_text", 
				LocalizationManager.Get("task_attack_crocodile_completed_text", ProductBonus),
				IconId, FoodBonus, attackChance: 30, productBonus: ProductBonus))
			.ActivatedAbility(p => AnimalsTaskTemplateHelper.WorshipAbility(p, TaskName, TaskName, IconId, badAnimal: true))
			.ActivatedAbility(p => AnimalsTaskTemplateHelper.DomesticateAbility(p, TaskName, TaskName, IconId, DomesticatedBonus, predator: true))
			.ActivatedAbility(p => AnimalsTaskTemplateHelper.FeedAbility(p, TaskName, TaskName, IconId));
	}

	/// <summary>
	/// Public, and set false by the condition's first call; stored under the key _firstTurn.
	/// </summary>
	public bool _firstTurn = true;

	public override TaskTemplateSourceState GetState()
	{
		return new TaskTemplateSourceState(this)
		{
			Variables =
			{
				["_firstTurn"] =_firstTurn
			}
		};
	}

	public override void SetState(TaskTemplateSourceState state)
	{
		// Convert.ToBoolean reads the stored value whether it comes back as a bool or as text such
		// as "True".
		_firstTurn = Convert.ToBoolean(state.Variables["_firstTurn"]);
	}
}
