/*
 * Builds a worker task that subjugates the society on a cell. After SubjugationDuration turns it
 * starts an attack that reports back to OnSubjugationComplete. A victory makes the society
 * dependent, takes it out of any enemy union, adds assimilation while that quest runs, refreshes
 * its cells and explores them. Every fought outcome costs 50 relationship. Off-city cells get one
 * NPC while the task runs, and the removal rule resets that and clears the player-attacked flag.
 */
using UnityEngine;

public class SubjugationSocietyTaskTemplate : TaskTemplateSource
{
	public static readonly string TaskName = "task_subjugation_society_name";
	public static readonly float SubjugationPopulationDebuff = 1f;

	private SocietyContext _society;
	private CellContext _cell;

	public SubjugationSocietyTaskTemplate(SocietyContext societyContext, CellContext cell)
	{
		_society = societyContext;
		_cell = cell;

		if (!_cell.CityCell)
		{
			// Set to 1 only for cells outside the city. The removal effect sets them back to 0.
			_cell.NpcAmount = 1;
		}
	}

	public static int SubjugationDuration
	{
		get
		{
			bool neutral = GameContext.Current.Bonuses["start_spirits_neutral"].Selected;
			// The base is 3 turns, or 4 with the neutral-spirits bonus. A Ptah start bonus then
			// overrides this to 5, and a Horus start bonus to 4, whatever the neutral choice.
			int duration = neutral ? 4 : 3;

			if (Global.SelectedStartBonusCult == "Ptah")
			{
				duration = 5;
			}

			if (Global.SelectedStartBonusCult == "Horus")
			{
				duration = 4;
			}

			return duration;
		}
	}

	public override TaskTemplate CreateTemplate()
	{
		return Template.Name(TaskName)
			.DynamicText((ctx, cell) => GetTaskDescription(cell.SocietyContext, true, ctx.Complexity - ctx.Progress, cell))
			.Complexity(SubjugationDuration)
			.WithParameters(p =>
			{
				p.TaskEffect = true;
				p.CancelableWhenEmpty = true;
				p.TaskBackgroundId = "work_gold";
				p.TaskIconId = "icon_weapons";
				p.WorkerAnimationId = "work_man_attack";
			})
			.AssignRule(p =>
			{
				p.WorkerRequired = true;
			})
			.RemovedRule(p =>
			{
				p.Effect = () => new ActionOnResolveEffect(() =>
				{
					if (!_cell.CityCell)
					{
						_cell.NpcAmount = 0;
					}

					GameContext.Current.IsPlayerAttackedSociety = false;
				});
			})
			.TriggeredAbility(p =>
			{
				// Cancels the attack early when the society leaves or becomes controlled, checked
				// on source change.
				p.Condition = ctx => !ctx.HasSociety || ctx.SocietyContext.ControlType == SocietyControlType.Controlled;
				p.Effect = () =>
				{
					return new RemoveTaskEffect(TaskName);
				};
				p.AddTimingRule(new DefaultExpiredOnSourceChanged());
			})
			.TriggeredAbility(p =>
			{
				// Launches the attack while a society remains. The combat result is routed to
				// OnSubjugationComplete.
				p.Condition = cell => cell.HasSociety;
				p.Effect = () =>
				{
					return new CompoundEffect
					(
						new AttackSocietyEffect("subjugation", OnSubjugationComplete)
					);
				};
			});
	}

	public static string GetTaskDescription(SocietyContext society, bool active, int turnsLeft, CellContext cell)
	{
		string text = active ? "ability_raid_subjugation_active_name" : "ability_raid_subjugation_name";
		string assimilationText = string.Empty;
		string arenaText = string.Empty;
		GameEvent assimilationQuest = GameContext.Current.Events["QuestAssimilation"];
		if (assimilationQuest.IsRun)
		{
			assimilationText = LocalizationManager.Get("quest_assimilation_subjugation_bonus", 100);
		}

		// 0.3f * 100 passes 30 as the displayed percentage.
		string resultText = LocalizationManager.Get("ability_raid_subjugation_result", 0.3f * 100, assimilationText);
		string resultRelationshipText = LocalizationManager.Get("ability_raid_subjugation_result_relationship");
		string returnText = string.Empty;

		// arenaText and returnText are empty here. The active text shows turns left, and the
		// inactive text shows the duration in yellow.
		return LocalizationManager.Get(text, society.GetCultName(true, CultNameContext.Map), arenaText, AttackSocietyEffect.GetBattleSidesAmountText(society, "subjugation", cell), resultText, resultRelationshipText, returnText, active ? Global.GetTurnsLeftString(turnsLeft) : Global.GetTurnsOverString(turnsLeft, "yellow"));
	}

	private void OnSubjugationComplete(CombatResult result)
	{
		// Read from the cell at resolve time, while _society is the one captured at construction.
		// The two are used separately below.
		SocietyContext targetSociety = _cell.SocietyContext;
		if (result == CombatResult.Victory)
		{
			_society.ControlType = SocietyControlType.Dependent;
			if (_society.EnemyUnion)
			{
				SocietyController.Instance.RemoveSocietyFromUnion(_society);
			}

			GameEvent assimilationQuest = GameContext.Current.Events["QuestAssimilation"];
			if (assimilationQuest.IsRun)
			{
				// The effect is built, initialized with the cell as its source and resolved
				// immediately, adding a fixed 100 assimilation.
				ChangeAssimilationAmount amountEffect = new ChangeAssimilationAmount(() => 100, false);
				amountEffect.Initialize(new EffectParameters
				{
					Source = new Events.CellSource
					{
						Cell = _cell
					}
				});

				amountEffect.Resolve();
			}

			foreach (CellContext cellContext in targetSociety.GetSocietyCells())
			{
				cellContext.UpdateProductivity();
				cellContext.NotifySubscribers();
			}

			targetSociety.ExploreAllCells(false);
		}

		// Relationship drops by 50 after any result except retreating before the battle, as long
		// as a society is still on the cell. For example, 60 becomes 10.
		if (result != CombatResult.PlayerRetreatBeforeBattle && _cell.HasSociety)
		{
			targetSociety.PlayerRelationship().Level -= 50f;
		}
	}

	public override TaskTemplateSourceState GetState()
	{
		return new TaskTemplateSourceState(this)
		{
			Variables =
			{
				["_societyId"] = _society.SocietyId,
				["_cellId"] = _cell.ID
			}
		};
	}

	public override void SetState(TaskTemplateSourceState state)
	{
		_society = GameContext.Current.Societies[(string)state.Variables["_societyId"]];
		_cell = GameContext.Current.GetCell((string)state.Variables["_cellId"]);
	}
}
