/*
 * Builds a task that runs beside a society attack on a cell for the attack's remaining turns. Each
 * turn it shows both army sizes and the scare cost, and it removes itself once the attack task is
 * gone or the player's authority can no longer cover the cost. The constructor adds the cell's ID
 * to a shared globals set, and the self-removal effect takes it out again. When the task is
 * removed after the attack has ended, the authority cost is charged once, guarded by _luxuryTaken.
 */
using System;
using System.Linq;
using UnityEngine;

public class ScareEnemyWithSethTaskTemplate : TaskTemplateSource
{
	public static readonly float EnemyArmyDebuf = 0.1f;
	public static readonly string TaskName = "task_scare_enemy_seth_name";

	private SocietyContext _society;
	private CellContext _cell;
	private int _duration;
	private bool _luxuryTaken;
	private string _attackReason;
	private Events.Globals _globals;

	public ScareEnemyWithSethTaskTemplate(SocietyContext societyContext, string attackReason, CellContext cell)
	{
		_society = societyContext;
		_attackReason = attackReason;
		_cell = cell;

		CellTaskContext cellTaskContext = cell.FindTask(CellUnderSocietyAttack.TaskName);
		// The cell must already carry the attack task, because the lookup result is used without a
		// null check. The duration is the attack's remaining turns: complexity 5 with progress 2
		// gives 3.
		_duration = cellTaskContext.Complexity - cellTaskContext.Progress;
		_luxuryTaken = false;
		_globals = GameContext.Current.Events["Globals"] as Events.Globals;
		_globals.ScaredBySethCells.Add(_cell.ID);
	}

	public static float ScareCost
	{
		get
		{
			// Ten percent of Seth's authority price, rounded up, so a price of 25 gives 2.5 and
			// then 3.
			return Mathf.CeilToInt(0.1f * GameContext.Current.Cults["seth"].Prices["authority"]);
		}
	}

	public override TaskTemplate CreateTemplate()
	{
		return Template.Name(TaskName)
			.Complexity(_duration)
			.DynamicText((ctx, cell) =>
			{
				bool isFromCell;
				// Also reports through isFromCell whether the player's army comes from the cell,
				// which decides whether the supply text is appended.
				int actorArmy = CombatController.Instance.GetPlayerArmy(false, _attackReason, cell, out isFromCell);
				string newText = LocalizationManager.Get(
					"ability_scare_seth_society_active_text",
					actorArmy,
					_society.GetAttackArmyCount(false, _attackReason, cell),
					ScareCost,
					Global.GetTurnsLeftString(ctx)
				);

				if (isFromCell)
				{
					newText += AttackSocietyEffect.GetSupplyComplexityText(cell);
				}

				return newText;
			})
			.WithParameters(p =>
			{
				p.TaskEffect = true;
				p.CancelableWhenEmpty = true;
				p.TaskBackgroundId = "work_gold";
				p.TaskIconId = "icon_set_animal";
				p.WorkerAnimationId = "work_man_worshiping";
			})
			.AssignRule(p =>
			{
				p.WorkerRequired = false;
			})
			.RemovedRule(p =>
			{
				// Charges the cost only once the attack task is gone, and only if it has not been
				// charged yet. TakeLuxury sets the flag, so a later removal check fails.
				p.Condition = ctx => !ctx.HasTask(CellUnderSocietyAttack.TaskName) && !_luxuryTaken;
				p.Effect = () => TakeLuxury();
			})
			.TriggeredAbility(p =>
			{
				// Checked every turn. It fires when the attack has ended or when paying the cost
				// would leave authority below zero, for example authority 2 minus cost 3 gives -1.
				p.Condition = ctx => !ctx.HasTask(CellUnderSocietyAttack.TaskName)
								|| GameContext.Current.ResourcesContext["authority"].Count - ScareCost < 0f;
				p.Effect = () =>
				{
					return new CompoundEffect(
						new RemoveTaskEffect(TaskName),
						new ActionOnResolveEffect(ctx =>
						{
							// The Contains check keeps a repeated resolve from touching a cell ID
							// that is already gone from the shared set.
							if (_globals.ScaredBySethCells.Contains(ctx.ID))
							{
								_globals.ScaredBySethCells.Remove(ctx.ID);
							}
						})
					);
				};
				p.AddTimingRule(new DefaultExpiredEveryTurn());
			});
	}

	public override TaskTemplateSourceState GetState()
	{
		return new TaskTemplateSourceState(this)
		{
			Variables =
			{
				["_cellId"] = _cell.ID,
				["_societyId"] = _society.SocietyId,
				["_duration"] = _duration,
				["_luxuryTaken"] = _luxuryTaken,
				["_attackReason"] = _attackReason
			}
		};
	}

	public override void SetState(TaskTemplateSourceState state)
	{
		// _globals is not part of the saved variables, so it is looked up again here before the
		// self-removal effect needs it.
		_cell = GameContext.Current.GetCell((string)state.Variables["_cellId"]);
		_duration = Convert.ToInt32(state.Variables["_duration"]);
		_luxuryTaken = Convert.ToBoolean(state.Variables["_luxuryTaken"]);
		_attackReason = (string)state.Variables["_attackReason"];
		_globals = GameContext.Current.Events["Globals"] as Events.Globals;
		_society = GameContext.Current.Societies[(string)state.Variables["_societyId"]];
	}

	/// <summary>
	/// Wraps the charge in an effect, so the authority is deducted and the flag set only when the
	/// removal effect resolves, not when the rule is built.
	/// </summary>
	private Effect TakeLuxury()
	{
		return new ActionOnResolveEffect(() =>
		{
			_luxuryTaken = true;
			GameContext.Current.ResourcesContext["authority"].Count -= ScareCost;
		});
	}
}
