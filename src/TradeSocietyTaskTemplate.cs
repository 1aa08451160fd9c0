/*
 * Builds an endless trade task that needs a worker and adds 1 to the society's population. Each
 * turn it raises the relationship while that stays below 100, and adds assimilation while that
 * quest runs. It cancels itself with a notification when the relationship drops below 33 or the
 * society stops being independent. For societies off the city map, the cell's resources are
 * refreshed on assign and again shortly after removal. The static helpers work out the income
 * preview from the trade percentage, wadi buff, luxury bonus and trade modifier.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TradeSocietyTaskTemplate : TaskTemplateSource
{
	public static readonly string TaskName = "task_trade_society_name";

	private SocietyContext _society;
	private CellContext _cell;

	public TradeSocietyTaskTemplate(SocietyContext societyContext, CellContext cell)
	{
		_society = societyContext;
		_cell = cell;
	}

	public override TaskTemplate CreateTemplate()
	{
		return Template.Name(TaskName)
			.DynamicText((ctx, cell) =>
			{
				string doubledBonusText = string.Empty;
				GameEvent assimilationQuest = GameContext.Current.Events["QuestAssimilation"];
				Events.QuestAssimilation eventAssimilation = assimilationQuest as Events.QuestAssimilation;
				// The bonus line appears only while the quest runs and FromTradeBonus times the
				// worker count is positive, so 0 workers hide it.
				if (assimilationQuest.IsRun && eventAssimilation.FromTradeBonus * cell.WorkersCount > 0)
				{
					doubledBonusText = LocalizationManager.Get("quest_assimilation_relation_improvement_bonus", eventAssimilation.FromTradeBonus * cell.WorkersCount);
				}

				return LocalizationManager.Get(
					"ability_society_trade_active_name",
					_society.GetCultName(false, CultNameContext.Map),
					GetProductionIncomeText(_society, _cell, true),
					CreateSocietyTaskTemplate.GetRelationGrowString(GetRelationshipGrowValue(_society, cell)),
					doubledBonusText
				);
			})
			.WithParameters(p =>
			{
				p.Endless = true;
				p.TaskEffect = true;
				p.CancelableWhenEmpty = true;
				p.TaskBackgroundId = "work_gold";
				p.TaskIconId = "icon_hands_colored";
				p.WorkerAnimationId = "work_man_trading";
			})
			.AssignRule(p =>
			{
				p.WorkerRequired = true;
			})
			.RemovedRule(p =>
			{
				p.Effect = () =>
				{
					return new ActionOnResolveEffect(() =>
					{
						if (!_society.IsOnCityMap)
						{
							// Deferred by 0.1 seconds through the coroutine helper instead of
							// running inside the resolve.
							CoroutineHelper.Instance.StartWithDelay(() =>
							{
								_society.UpdateCellResources(_cell);
							}, 0.1f);
						}
					});
				};
			})
			.ModifySocietyPopulation(1f, false)
			.TriggeredAbility(p =>
			{
				// Checked when the source changes. A relationship of 32 or any control type other
				// than Independent cancels the trade.
				p.Condition = ctx => _society.PlayerRelationship().Level < 33f || _society.ControlType != SocietyControlType.Independent;
				p.Effect = () =>
				{
					return new RemoveTaskEffect
					(
						TaskName,
						null,
						true,
						LocalizationManager.Get("ability_society_trade_cancelled_notification", _society.GetCultName(true, CultNameContext.Map)),
						_society.CultIconId,
						"menu_gray",
						true
					);
				};
				p.AddTimingRule(new DefaultExpiredOnSourceChanged());
			})
			.TriggeredAbility(p =>
			{
				p.Condition = ctx => !_society.IsOnCityMap;
				p.Effect = () =>
				{
					return new ActionOnResolveEffect(ctx =>
					{
						_society.UpdateCellResources(ctx);
					});
				};
				p.AddTimingRule(new DefaultExpiredOnAssign());
			})
			.TriggeredAbility(p =>
			{
				// Growth is applied every turn until the relationship reaches 100. The amount is
				// computed from _cell, not from the triggering cell.
				p.Condition = cell => _society.PlayerRelationship().Level < 100f;
				p.Effect = () =>
				{
					return new AddRelationshipEffect(cell => GetRelationshipGrowValue(_society, _cell));
				};
				p.AddTimingRule(new DefaultExpiredEveryTurn());
			})
			.TriggeredAbility(p =>
			{
				p.Condition = cell => GameContext.Current.Events["QuestAssimilation"].IsRun;
				p.Effect = () =>
				{
					return new ChangeAssimilationAmount(() => GameContext.Current.GetEvent<Events.QuestAssimilation>().FromTradeBonus, true);
				};
				p.AddTimingRule(new DefaultExpiredEveryTurn());
			});
	}

	internal static float GetLuxuryBonus(SocietyContext society, CellContext cell)
	{
		Dictionary<string, float> resources = society.GetCellProductedResoures(cell, false, null);
		// Skips army and sums 30 percent of each other resource, floored one by one. Food 7 and
		// gold 3 give 2 plus 0, which is 2. The Max call keeps the bonus at 0.1 or more.
		float luxuryValue = resources.Where(kvp => kvp.Key != "army").Sum(kvp => Mathf.Floor(kvp.Value * 0.3f));
		return Mathf.Max(0.1f, luxuryValue);
	}

	public static float GetRelationshipGrowValue(SocietyContext societyContext, CellContext cell)
	{
		// On the city map the base is a flat 0.5. Elsewhere it falls with threat: threat 2 gives 4
		// × 0.05 = 0.2. A wander task on the cell then cuts the modified value to a quarter.
		float baseGrow = societyContext.IsOnCityMap ? 0.5f : (6 - cell.ThreatLevel) * 0.05f;
		float modifiedGrow = CreateSocietyTaskTemplate.GetModifiedRelationImprovement(baseGrow, societyContext);
		if (cell.HasTask("task_rule_wander_name"))
		{
			modifiedGrow *= 0.25000003f;
		}

		return modifiedGrow;
	}

	public static Dictionary<string, float> GetProductionIncomeValue(SocietyContext societyContext, CellContext cell, bool taskAdded)
	{
		float incomePercent = SocietyController.GetTradeIncomePercent(societyContext);
		Dictionary<string, float> resource = new Dictionary<string, float>();
		Dictionary<string, float> actualResources = societyContext.GetCellProductedResoures(cell, false, null);

		// A wadi task on the cell multiplies the trade percentage by its expedition buff before
		// any resource is scaled.
		CellTaskContext wadiCellContext = cell.FindTask(WadiTaskTemplate.TaskName);
		if (wadiCellContext != null)
		{
			incomePercent *= wadiCellContext.ExpeditionBonusBuff;
		}

		foreach (var kvp in actualResources)
		{
			if (SkipResource(kvp, incomePercent))
			{
				continue;
			}

			resource.Add(kvp.Key, MathUtility.UnsignedToFloor(kvp.Value * incomePercent, 10f));
		}

		// When every resource was skipped, a placeholder of 0.1 food keeps the income from being
		// empty.
		if (!resource.Any())
		{
			resource.Add("food", 0.1f);
		}

		// Luxury is added only for city cells or for a preview before the task exists. An off-map
		// preview scales the bonus by the income percentage, while city cells get the full bonus.
		// An added task on an off-map cell gets no luxury line.
		if (cell.CityCell || !taskAdded)
		{
			if (!resource.ContainsKey("luxury"))
			{
				resource.Add("luxury", 0f);
			}

			if (!taskAdded && !cell.CityCell)
			{
				resource["luxury"] += GetLuxuryBonus(societyContext, cell) * incomePercent;
			}
			else
			{
				resource["luxury"] += GetLuxuryBonus(societyContext, cell);
			}
		}

		return resource;
	}

	public static string GetProductionIncomeText(SocietyContext societyContext, CellContext cell, bool taskAdded)
	{
		Dictionary<string, float> resource = GetProductionIncomeValue(societyContext, cell, taskAdded);
		float modifier = Global.GlobalsEvent.TradeModifier;

		// The keys are copied to a list first, because writing through the indexer while
		// enumerating Keys invalidates the enumerator.
		List<string> keys = resource.Keys.ToList();
		foreach (string key in keys)
		{
			resource[key] *= modifier;
		}

		return Global.GetIncomePerTurnString(resource);
	}

	private static bool SkipResource(KeyValuePair<string, float> res, float incomePercent)
	{
		// Army is never traded.
		if (res.Key == "army")
		{
			return true;
		}

		float value = res.Value;
		// Skips zero values and tiny positive shares below 0.1. For example, 0.5 at 10 percent
		// gives 0.05 and is dropped. Negative products are kept.
		if (Mathf.Approximately(value, 0f) || ((value * incomePercent > 0f) && (value * incomePercent < 0.1f)))
		{
			return true;
		}

		return false;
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
