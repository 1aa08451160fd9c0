/*
 * Defines an endless, worker-driven task in which the player tries to patronize a society. The
 * first triggered ability rolls a chance each time it is checked. That chance is the base from
 * GetPatronizePossibility plus a running total, and the total grows by a fixed step after every
 * roll. On success the ability marks the society patronized, fills in and runs the
 * SocietyPatronized event, and applies an assimilation change of 100. Other abilities warn when
 * luxury would go negative, remove the task when the relationship drops below 100 or the society
 * becomes Dependent, and reset the NotEnoughMinerals flag. GetState and SetState persist the
 * society and cell ids and both increment values.
 */
using UnityEngine;

public class PatronizeSocietyTaskTemplate : TaskTemplateSource
{
	/// <summary>
	/// The abilities below look the task up on the cell by this name, so the roll and the luxury
	/// warning do nothing once the task is gone.
	/// </summary>
	public static readonly string TaskName = "task_patronize_society_name";

	private SocietyContext _society;

	private CellContext _cell;

	private bool _patronized;

	/// <summary>
	/// This is a bonus added to the base chance. It starts at 0 and grows by
	/// _patronizePossibilityIncrement after each roll, so success gets likelier the longer the task
	/// runs.
	/// </summary>
	private float _patronizePossibilityIncrementTotal;

	/// <summary>
	/// This is fixed when the template is built, at 10% of the base chance at that moment. Later
	/// changes in threat or population do not alter the step.
	/// </summary>
	private float _patronizePossibilityIncrement;

	public PatronizeSocietyTaskTemplate(SocietyContext societyContext, CellContext cell)
	{
		_society = societyContext;
		_cell = cell;
		_patronizePossibilityIncrement = GetPatronizePossibilityIncrement(_society, _cell);
	}

	public override TaskTemplate CreateTemplate()
	{
		return Template.Name(TaskName).DynamicText((CellTaskContext ctx, CellContext cell) => LocalizationManager.Get("ability_patronize_society_active", _society.GetCultName(true, CultNameContext.Map), GetExtraEffect() + GetPatronizeCostText(_society, cell, _patronizePossibilityIncrementTotal))).WithParameters((TaskParameters p) =>
		{
			p.Endless = true;
			p.TaskEffect = true;
			p.CancelableWhenEmpty = true;
			p.TaskBackgroundId = "work_gold";
			p.TaskIconId = "icon_crown";
			p.WorkerAnimationId = "work_man_negotiation";
		})
			.AssignRule((TaskAssignRule.Parameters p) =>
			{
				p.WorkerRequired = true;
			})
			.ModifySocietyPopulation(1f)
			.TriggeredAbility((TriggeredAbilityParameters p) =>
			{
				p.Condition = (CellContext cell) =>
				{
					CellTaskContext task = cell.FindTask(TaskName);
					// If the task is missing or short on minerals, the method returns before the
					// roll, so the running total does not grow on those checks.
					if (task == null || task.Task.NotEnoughMinerals)
					{
						return false;
					}
					// Random.Range with int arguments returns 0 to 99. For example, with a base of
					// 20 and a total of 4, the chance is 24 > roll, so 24 of the 100 rolls
					// succeed.
					bool patronize = GetPatronizePossibility(_society, cell) + _patronizePossibilityIncrementTotal > Random.Range(0, 100);
					// The step is added after the roll, whether the roll succeeded or not, so the
					// first roll uses a total of 0.
					_patronizePossibilityIncrementTotal += _patronizePossibilityIncrement;
					return patronize;
				};
				p.Effect = () => new CompoundEffect(new ActionOnResolveEffect(() =>
				{
					_patronized = true;
					Events.SocietyPatronized societyPatronized = GameContext.Current.Events["SocietyPatronized"] as Events.SocietyPatronized;
					societyPatronized.SocietyId = _society.SocietyId;
					societyPatronized.CellId = _cell.ID;
					GameContext.Current.RunEvent("SocietyPatronized", _cell);
				}), new ChangeAssimilationAmount(() => 100, false));
				p.AddTimingRule(new DefaultExpiredEveryTurn());
			})
			.TriggeredAbility((TriggeredAbilityParameters p) =>
			{
				p.Condition = (CellContext cell) =>
				{
					CellTaskContext task = cell.FindTask(TaskName);
					// The warning is sent only while the LackOfLuxury event is not running and
					// stock plus production of luxury is below zero.
					if (task != null && !GameContext.Current.Events["LackOfLuxury"].IsRun)
					{
						return GameContext.Current.ResourcesContext["luxury"].Count + GameContext.Current.ResourcesContext["luxury"].Production < 0f;
					}
					return false;
				};
				p.Effect = () => new SendNotificationEffect(LocalizationManager.Get("lack_of_luxury_title"), "icon_luxury", "menu_red");
				p.AddTimingRule(new DefaultExpiredEveryTurn());
			})
			.TriggeredAbility((TriggeredAbilityParameters p) =>
			{
				p.Condition = (CellContext ctx) => _society.PlayerRelationship().Level < 100f;
				// The cancellation notice text is left empty once the society has been patronized.
				p.Effect = (() => new RemoveTaskEffect(TaskName, null, true, _patronized ? string.Empty : LocalizationManager.Get("ability_patronize_society_cancelled_notification", _society.GetCultName(true, CultNameContext.Map)), _society.CultIconId, "menu_gray", true));
				p.AddTimingRule(new DefaultExpiredOnSourceChanged());
			})
			.TriggeredAbility((TriggeredAbilityParameters p) =>
			{
				p.Condition = (CellContext ctx) => _society.ControlType == SocietyControlType.Dependent;
				p.Effect = (() => new RemoveTaskEffect(TaskName, null, true, string.Empty, string.Empty, "menu_gray", true));
				p.AddTimingRule(new DefaultExpiredOnSourceChanged());
			})
			.TriggeredAbility((TriggeredAbilityParameters p) =>
			{
				// This condition exists for its side effect. Each turn it clears NotEnoughMinerals
				// on the task and then returns false, so the ability never fires an effect.
				p.Condition = (CellContext cell) =>
				{
					CellTaskContext task = cell.FindTask(TaskName);
					if (task != null)
					{
						task.Task.NotEnoughMinerals = false;
					}
					return false;
				};
				p.AddTimingRule(new DefaultExpiredEveryTurn());
			});
	}

	public static string GetExtraEffect()
	{
		string result = string.Empty;
		GameEvent gameEvent = GameContext.Current.Events["QuestAssimilation"];
		if (gameEvent.IsRun)
		{
			// The bonus line appears only while the QuestAssimilation event is running; otherwise
			// the text is empty.
			result = LocalizationManager.Get("quest_assimilation_subjugation_bonus", 100);
		}
		return result;
	}

	public static string GetPatronizeCostText(SocietyContext societyContext, CellContext cell, float totalIncrement = 0f)
	{
		// The first value is the current chance including the running total; the cost and the
		// per-roll step are formatted with at most one decimal.
		return LocalizationManager.Get("ability_patronize_society_probability_cost", GetPatronizePossibility(societyContext, cell) + totalIncrement, GetLuxuryCost(societyContext, cell).ToString("0.#"), GetPatronizePossibilityIncrement(societyContext, cell).ToString("0.#"));
	}

	public static float GetLuxuryCost(SocietyContext society, CellContext cell)
	{
		float num = 0f;
		// On the city map the cost is 0.2 per society population, and elsewhere it is 4 plus
		// threat level, with 0.8 as the floor. For example, population 3 gives 0.6, which is
		// raised to 0.8, and threat 2 gives 6.
		if (society.IsOnCityMap)
		{
			num = (float)society.Population * 0.2f;
		}
		else
		{
			num = (float)(4 + cell.ThreatLevel);
		}
		return Mathf.Max(0.8f, num);
	}

	public static float GetPatronizePossibilityIncrement(SocietyContext society, CellContext cell)
	{
		return GetPatronizePossibility(society, cell) * 0.1f;
	}

	public static float GetPatronizePossibility(SocietyContext society, CellContext cell)
	{
		// The multiplier is 1 outside the enemy union, 0.25 for the union leader and 0.5 for other
		// union members.
		float num = ((!society.EnemyUnion) ? 1f : ((society.SocietyId != SocietyController.Instance.GetEnemyUnionLeader().SocietyId) ? 0.5f : 0.25f));
		if (society.IsOnCityMap)
		{
			// On the city map the chance scales with player population over society population and
			// is capped at 30. For example, 30 × 1 × 10 / 20 gives 15. Off the map the chance is
			// (30 − threat) × multiplier, so threat 6 in the union gives 12.
			return Mathf.Min(30f * num * (float)GameContext.Current.Population / (float)society.Population, 30f);
		}
		return (30f - cell.ThreatLevel) * num;
	}

	public override TaskTemplateSourceState GetState()
	{
		return new TaskTemplateSourceState(this)
		{
			Variables = 
			{
				{ "_societyId", _society.SocietyId },
				{ "_cellId", _cell.ID },
				{ "_patronizePossibilityIncrementTotal", _patronizePossibilityIncrementTotal },
				{ "_patronizePossibilityIncrement", _patronizePossibilityIncrement }
			}
		};
	}

	public override void SetState(TaskTemplateSourceState state)
	{
		// The society and cell are found again by their saved ids, so both must still exist in the
		// current game when the state is loaded.
		_society = GameContext.Current.Societies[(string)state.Variables["_societyId"]];
		_cell = GameContext.Current.GetCell((string)state.Variables["_cellId"]);
		_patronizePossibilityIncrementTotal = System.Convert.ToSingle(state.Variables["_patronizePossibilityIncrementTotal"]);
		_patronizePossibilityIncrement = System.Convert.ToSingle(state.Variables["_patronizePossibilityIncrement"]);
	}
}
