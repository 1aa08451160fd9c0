/*
 * Defines a raid task that a worker carries out against the cell's society over RaidDuration
 * turns. An ability runs AttackSocietyEffect with OnRaidComplete as the callback. On a player win,
 * the resources from CountRaidResourceBonus are added to stock, any despoile task is cancelled,
 * and a rob task is added through RandomCriminals. The same bonus calculation feeds the task text
 * through GetRaidResourceBonus. On non-city cells, NpcAmount is set to 1 when the template is
 * built and reset to 0 when the task is removed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class RaidSocietyTaskTemplate : TaskTemplateSource
{
	public static readonly float RaidBattleProbability = 40f;

	public static readonly float RaidPopulationDebuff = 4f;

	public static readonly int RaidBonusMin = 11;

	public static readonly int RaidBonusMax = 16;

	private CellContext _cell;

	/// <summary>
	/// This is static, so one rolled value is shared by every instance. A value of 0 means it has
	/// not been rolled yet.
	/// </summary>
	private static int _randomBonusModifier;

	private const float CityRaidBalanceModifier = 2f;

	private const float EgyptRaidBalanceModifier = 2.5f;

	private static readonly string[] _raidResources = new string[] { "food", "luxury", "production", "authority" };

	public static int RaidDuration
	{
		get
		{
			// The start_spirits_neutral bonus gives 4 turns instead of 3. The Ptah and Horus start
			// cults override this with 5 and 4.
			int num = (GameContext.Current.Bonuses["start_spirits_neutral"].Selected ? 4 : 3);
			if (Global.SelectedStartBonusCult == "Ptah")
			{
				num = 5;
			}
			if (Global.SelectedStartBonusCult == "Horus")
			{
				num = 4;
			}
			return num;
		}
	}

	private static int RandomBonusModifier
	{
		get
		{
			if (_randomBonusModifier == 0)
			{
				// The int overload of Random.Range excludes its maximum, so the +1 yields a value
				// from 11 to 16 inclusive.
				_randomBonusModifier = Random.Range(RaidBonusMin, RaidBonusMax + 1);
			}
			return _randomBonusModifier;
		}
	}

	public RaidSocietyTaskTemplate(SocietyContext societyContext, CellContext cell)
	{
		_cell = cell;
		if (!_cell.CityCell)
		{
			_cell.NpcAmount = 1;
		}
	}

	public override TaskTemplate CreateTemplate()
	{
		return Template.Name("task_raid_society_name").DynamicText((CellTaskContext ctx, CellContext cell) => GetRaidAbilityText(cell, true, ctx.Complexity - ctx.Progress)).Complexity(RaidDuration)
			.WithParameters((TaskParameters p) =>
			{
				p.TaskEffect = true;
				p.CancelableWhenEmpty = true;
				p.TaskBackgroundId = "work_gold";
				p.TaskIconId = "icon_despoiled";
				p.WorkerAnimationId = "work_man_attack";
			})
			.AssignRule((TaskAssignRule.Parameters p) =>
			{
				p.WorkerRequired = true;
			})
			.RemovedRule((TaskRemovedRule.Parameters p) =>
			{
				p.Effect = () => new ActionOnResolveEffect(() =>
				{
					if (!_cell.CityCell)
					{
						_cell.NpcAmount = 0;
					}
					// Removing the task, for any reason, also clears the game-wide
					// IsPlayerAttackedSociety flag.
					GameContext.Current.IsPlayerAttackedSociety = false;
				});
			})
			.TriggeredAbility((TriggeredAbilityParameters p) =>
			{
				// The raid ends quietly when the society is gone or already Controlled.
				p.Condition = (CellContext ctx) => !ctx.HasSociety || ctx.SocietyContext.ControlType == SocietyControlType.Controlled;
				p.Effect = (() => new RemoveTaskEffect("task_raid_society_name", null, true, string.Empty, string.Empty, "menu_gray", false));
				p.AddTimingRule(new DefaultExpiredOnSourceChanged());
			})
			.TriggeredAbility((TriggeredAbilityParameters p) =>
			{
				p.Condition = (CellContext cell) => cell.HasSociety;
				p.Effect = (() => new CompoundEffect(new AttackSocietyEffect("raid", OnRaidComplete)));
			});
	}

	private void OnRaidComplete(CombatResult result)
	{
		SocietyContext societyContext = _cell.SocietyContext;
		// Every result except retreating before battle costs 40 relationship, provided the society
		// still exists.
		if (result != CombatResult.PlayerRetreatBeforeBattle && _cell.HasSociety)
		{
			societyContext.PlayerRelationship().Level -= 40f;
		}
		if (result != CombatResult.PlayerWin)
		{
			return;
		}
		Dictionary<string, float> dictionary = CountRaidResourceBonus(_cell);
		foreach (KeyValuePair<string, float> item in dictionary)
		{
			GameContext.Current.ResourcesContext[item.Key].Count += item.Value;
		}
		// The bonus is counted before the despoile task is cancelled, so a despoiled cell's
		// reduced factor still applies to this payout.
		_cell.CancelTask(_cell.FindTask("task_despoile_name"), true, true);
		Events.RandomCriminals eventValue = GameContext.Current.GetEvent<Events.RandomCriminals>();
		eventValue.AddRobTask(_cell, false, false, false, true);
	}

	public static string GetRaidAbilityText(CellContext cell, bool active, int duration)
	{
		SocietyContext societyContext = cell.SocietyContext;
		string cultName = string.Empty;
		// The active text shows turns left, while the inactive text shows the duration in yellow.
		// The cult name slot is always empty.
		string localizationKey = ((!active) ? "ability_raid_society_name" : "ability_raid_society_active_name");
		return LocalizationManager.Get(localizationKey, LocalizationManager.Get("ability_attack_society_profit_text", GetRaidResourceBonus(cell)), cultName, string.Empty, AttackSocietyEffect.GetBattleSidesAmountText(societyContext, "raid", cell), LocalizationManager.Get("ability_raid_society_possible_result"), (!active) ? Global.GetTurnsOverString(duration, "yellow") : Global.GetTurnsLeftString(duration));
	}

	public static string GetRaidResourceBonus(CellContext cell)
	{
		StringBuilder stringBuilder = new StringBuilder();
		foreach (KeyValuePair<string, float> item in CountRaidResourceBonus(cell))
		{
			// Each resource is appended as " +value <icon=…/>" with at most one decimal, in
			// dictionary order.
			stringBuilder.Append(string.Format(" +{0} <icon={1}/>", item.Value.ToString("0.#"), Consts.Resource.ResourceToIcon[item.Key]));
		}
		return stringBuilder.ToString();
	}

	public static Dictionary<string, float> CountRaidResourceBonus(CellContext cell)
	{
		Dictionary<string, float> dictionary = new Dictionary<string, float>();
		// Seth inspiration doubles all raid gains. A cell with a despoile task gets a factor of 1
		// − 0.9 = 0.1, otherwise 1.
		float num = (Global.SethInspirationEnabled ? 2f : 1f);
		float num2 = (cell.HasTask("task_despoile_name") ? (1f - RaidDespoiledTaskTemplate.GetProductionDebuff(true)) : 1f);
		if (cell.CityCell)
		{
			Dictionary<string, float> improvementBonus = cell.GetImprovementBonus();
			// Base productivity of the four raid resources is merged into the improvement bonuses;
			// other cell resources are skipped.
			foreach (KeyValuePair<string, CellResourceContext> cellResource in cell.CellResources)
			{
				if (System.Array.IndexOf(_raidResources, cellResource.Key) < 0)
				{
					continue;
				}
				if (!improvementBonus.ContainsKey(cellResource.Key))
				{
					improvementBonus.Add(cellResource.Key, cellResource.Value.Productivity);
				}
				else
				{
					improvementBonus[cellResource.Key] += cellResource.Value.Productivity;
				}
			}
			// Food and production are pooled, multiplied by 10 and split evenly. For example, food
			// 2 plus production 1 with no Seth gives 30, which becomes 15 food and 15 production.
			float num3 = improvementBonus.Where((KeyValuePair<string, float> r) => r.Key == "food" || r.Key == "production").Sum((KeyValuePair<string, float> s) => s.Value) * 10f;
			if (!dictionary.ContainsKey("food"))
			{
				dictionary.Add("food", 0f);
			}
			if (!dictionary.ContainsKey("production"))
			{
				dictionary.Add("production", 0f);
			}
			Dictionary<string, float> dictionary2 = dictionary;
			float num4 = (dictionary["production"] = num3 * 0.5f * num);
			dictionary2["food"] = num4;
			foreach (KeyValuePair<string, float> item in improvementBonus)
			{
				// Luxury and authority, when non-zero, gain 5 per point of bonus instead of
				// sharing the pool.
				if (item.Key != "food" && item.Key != "production" && System.Array.IndexOf(_raidResources, item.Key) >= 0 && !Mathf.Approximately(item.Value, 0f))
				{
					if (!dictionary.ContainsKey(item.Key))
					{
						dictionary.Add(item.Key, 0f);
					}
					dictionary[item.Key] += item.Value * 5f * num;
				}
			}
		}
		else
		{
			// Outside the city, a raid pays only while the society's creation task is on the cell;
			// otherwise the result is empty.
			CellTaskContext cellTaskContext = cell.FindTask(CreateSocietyTaskTemplate.TaskName);
			if (cellTaskContext == null)
			{
				return dictionary;
			}
			string rsFood = "food";
			string rsProduction = "production";
			Dictionary<string, float> productionIncomeValue = TradeSocietyTaskTemplate.GetProductionIncomeValue(cell.SocietyContext, cell, false);
			// Only one of food or production is kept. Food wins if it is positive, and production
			// is kept only when food is not.
			if (productionIncomeValue.ContainsKey(rsFood) && productionIncomeValue[rsFood] > 0f)
			{
				productionIncomeValue.Remove(rsProduction);
			}
			else if (productionIncomeValue.ContainsKey(rsProduction) && productionIncomeValue[rsProduction] > 0f)
			{
				productionIncomeValue.Remove(rsFood);
			}
			// The trial buff counts as a percentage, so a buff of 20 gives 1.2.
			float num5 = 1f + 0.01f * (float)((Events.Globals)GameContext.Current.Events["globals"]).RaidsBuffFromTrial;
			foreach (KeyValuePair<string, float> item2 in productionIncomeValue)
			{
				if (System.Array.IndexOf(_raidResources, item2.Key) >= 0 && !Mathf.Approximately(item2.Value, 0f) && !(item2.Value < 0f))
				{
					if (!dictionary.ContainsKey(item2.Key))
					{
						dictionary.Add(item2.Key, 0f);
					}
					// Zero and negative incomes are skipped. For example, an income of 1 with all
					// factors at 1 gives 1 × 2.5 × 20 = 50.
					dictionary[item2.Key] += item2.Value * num * num5 * 2.5f * num2 * 20f;
				}
			}
		}
		// City gains are doubled and only here multiplied by the despoile factor. For example, 15
		// becomes 30, or 3 if the cell is despoiled.
		if (cell.CityCell)
		{
			List<string> list = dictionary.Keys.ToList();
			foreach (string item3 in list)
			{
				dictionary[item3] *= 2f * num2;
			}
		}
		return dictionary;
	}

	public override TaskTemplateSourceState GetState()
	{
		return new TaskTemplateSourceState(this)
		{
			Variables = 
			{
				{ "_cellId", _cell.ID },
				{ "_randomBonusModifier", _randomBonusModifier }
			}
		};
	}

	public override void SetState(TaskTemplateSourceState state)
	{
		_cell = GameContext.Current.GetCell((string)state.Variables["_cellId"]);
		// Loading writes the shared static value, so it replaces whatever any other instance had
		// rolled.
		_randomBonusModifier = System.Convert.ToInt32(state.Variables["_randomBonusModifier"]);
	}
}
