/*
 * Builds the endless template, which needs no worker, that a cell offers for starting a given
 * wonder, with four activated abilities: build, customize, modify and go all out. The build
 * tooltip combines the localized title, the discounted cost, the rent, the bonus and optional
 * extra lines. Visibility and use conditions depend on whether the cell holds a
 * WonderInProgressTaskTemplate task or a wildgrove task. GetState saves the wonder's ModelID, and
 * SetState finds the wonder again through Model.GetByID.
 */
using Events;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class CreateWonderTaskTemplate : TaskTemplateSource
{
    public static readonly string TaskName = "task_create_wonder";
    /// <summary>
    /// Passed only as a number into the modify ability's increase and decrease tooltips.
    /// </summary>
    public static readonly int EvilEventChances = 40;
    /// <summary>
    /// Scales each in-progress price for the go-all-out text, for its affordability check and for
    /// GoAllOutWonderEffect.
    /// </summary>
    public static readonly float GoAllOutModifier = 4;

    /// <summary>
    /// Replaced by SetState when a saved game is loaded.
    /// </summary>
    public Wonder _wonder;

    public CreateWonderTaskTemplate(Wonder wonder)
    {
        _wonder = wonder;
    }

    public override TaskTemplate CreateTemplate()
    {
        return Template.Name(TaskName).Text(LocalizationManager.Get("task_create_wonder_text"))
            .WithParameters(delegate (TaskParameters p)
            {
                p.Endless = true;
                p.TaskIconId = "icon_quest";
                p.TaskBackgroundId = "work_gold";
            })
            .AssignRule(delegate (TaskAssignRule.Parameters p)
            {
                p.WorkerRequired = false;
            })
            .ActivatedAbility(delegate (ActivatedAbilityParameters p)
            {
                p.Name = _wonder.AbilityId;
				
				// The tooltip is built each time it is requested. Costs are scaled by
				// WonderCostDiscount, so production 100 with a discount of 0.8 shows "80". First
				// throws if GetCost has no production or no luxury entry, so both must be present.
				p.DynamicText = (IEffectSource source) =>
				{
					string title = LocalizationManager.Get(Global.GetWonderTitleId(_wonder.Id));
					string desc = LocalizationManager.Get(_wonder.AbilityId);
					List<ResourceAmount> costs = _wonder.GetCost();
					string cost = LocalizationManager.Get("wonder_cost_text", 
						(costs.First(x => x.ResourceId == "production").Amount * GameContext.Current.WonderCostDiscount).ToString("0.#"), 
						(costs.First(x => x.ResourceId == "luxury").Amount * GameContext.Current.WonderCostDiscount).ToString("0.#"), 
						_wonder.GetDuration());
					List<ResourceAmount> rents = _wonder.GetRent();
					// Each rent entry is shown with a leading minus and its icon. A resource id
					// missing from ResourceToIcon throws a KeyNotFoundException.
					string rent = LocalizationManager.Get("wonder_rent_text", String.Join(" ", rents.Select(x => string.Format("-{0} <icon={1}/>", x.Amount.ToString("0.#"), Consts.Resource.ResourceToIcon[x.ResourceId])).ToArray()));
					List<ResourceAmount>bonuses = _wonder.GetBonus();
					// A single bonus uses wonder_bonus_1, and any other count uses wonder_bonus_2
					// with only the first two entries. GetBonus must return at least one entry.
					// Amounts are scaled by the global WonderBonus.
					string bonus = bonuses.Count == 1 
						? LocalizationManager.Get("wonder_bonus_text", 
							LocalizationManager.Get("wonder_bonus_1", 
								(bonuses[0].Amount * GameContext.Current.WonderBonus).ToString("0.#"),
								Consts.Resource.ResourceToIcon[bonuses[0].ResourceId]))
						: LocalizationManager.Get("wonder_bonus_text", 
						LocalizationManager.Get("wonder_bonus_2",
								(bonuses[0].Amount * GameContext.Current.WonderBonus).ToString("0.#"),
								Consts.Resource.ResourceToIcon[bonuses[0].ResourceId],
								(bonuses[1].Amount * GameContext.Current.WonderBonus).ToString("0.#"),
								Consts.Resource.ResourceToIcon[bonuses[1].ResourceId]));
					// Replaces the whole bonus text for Sneferu houses, but the Osiris and mummy
					// lines below are still appended.
					if (_wonder.Id.StartsWith("Sneferu_House_")) {
						bonus = LocalizationManager.Get("wonder_bonus_text_sneferu", Global.SneferuHouseBonus);
					}

					if (Global.ShowValue(_wonder.GetOsirisBonus()))
					{
						bonus += "\n" + LocalizationManager.Get("wonder_bonus_text_osiris", _wonder.GetOsirisBonus().ToString("0.#"));
					}

					if (Global.GameParamSelected("mode_mummy") && Global.MummyKillTombsBonusAvailable()) {
						bonus += LocalizationManager.Get("tooltip_bonus_versus_mummies", 1);
					}

					string openWonderText = string.Empty;
					if (!string.IsNullOrEmpty(_wonder.OpenWonderId)) {
						openWonderText = (LocalizationManager.Get("wonder_open_project", LocalizationManager.Get(Global.GetWonderTitleId(_wonder.OpenWonderId))));
					}

					return LocalizationManager.Get("create_wonder_tooltip", title, desc, cost, rent, bonus, openWonderText, string.Empty);
				};
				p.Effect = () => new BuildWonderEffect(_wonder);

                p.VisibleCondition = delegate (CellContext cell)
                {
                    // The build ability stays visible only until the cell has an in-progress
                    // wonder task, and never on a wildgrove cell.
                    return !cell.HasTask("task_wildgrove_name") && cell.FindTask(WonderInProgressTaskTemplate.TaskName) == null;
                };
            })
            .ActivatedAbility(delegate (ActivatedAbilityParameters p)
            {
                p.Name = "ability_wonder_customize";
                p.Text = LocalizationManager.Get("wonder_customize_tooltip");

                // Customizing is offered only for the pyramids ability and only before
                // construction has made any progress.
                p.VisibleCondition = delegate (CellContext cell)
                {
                    var task = cell.FindTask(WonderInProgressTaskTemplate.TaskName);
                    return !cell.HasTask("task_wildgrove_name")
                        && _wonder.AbilityId == "ability_build_wonder_pyramids"
                        && (task == null || task.Progress == 0);
                };
                p.Effect = () => new CustomizeWonderEffect(_wonder);
            })
            .ActivatedAbility(delegate (ActivatedAbilityParameters p)
            {
                p.Name = "ability_wonder_modify";
                p.DynamicText = delegate (IEffectSource source)
                {
                    var task = source.Cell.FindTask(WonderInProgressTaskTemplate.TaskName);
                    // The increase tooltip appears with no task or a DurationModifier below 2, for
                    // example 1.5. From 2 upward the decrease tooltip appears.
                    return task == null || task.DurationModifier < 2 
                        ? LocalizationManager.Get("wonder_modify_increase_tooltip", 50, 120, EvilEventChances)
                        : LocalizationManager.Get("wonder_modify_decrease_tooltip", EvilEventChances);           
                };
                p.Effect = () => new SpeedUpWonderEffect(_wonder.Id);
                // It is visible whenever the wonder lasts more than one turn, but it can be used
                // only once construction has started.
                p.Condition = delegate (CellContext cell)
                {
                    return cell.FindTask(WonderInProgressTaskTemplate.TaskName) != null;
                };
                p.VisibleCondition = delegate (CellContext cell)
                {
                    return !cell.HasTask("task_wildgrove_name") && _wonder.GetDuration() > 1;
                };
            })
            .ActivatedAbility(delegate (ActivatedAbilityParameters p) // go all out project
            {
                p.Name = "ability_wonder_go_all_out";
                p.DynamicText = delegate (IEffectSource source)
                {
                    var task = source.Cell.FindTask(WonderInProgressTaskTemplate.TaskName);
                    var modifierText = string.Join(" ", task.Prices.Select(x => string.Format("{0} <icon={1}/>", (GoAllOutModifier * x.Value).ToString("0.#"), Consts.Resource.ResourceToIcon[x.Key])).ToArray());
                    return LocalizationManager.Get("ability_wonder_go_all_out_text", 1, 1, modifierText);
                };
                p.Effect = () => new GoAllOutWonderEffect(_wonder.Id, 1, 1, GoAllOutModifier);
                p.Condition = delegate (CellContext cell)
                {
                    var task = cell.FindTask(WonderInProgressTaskTemplate.TaskName);
                    if (task == null) return false;
                    // Prices are treated as negative amounts. A price of -2 production needs at
                    // least 8 production in stock with the modifier 4, and the text above shows it
                    // as "-8".
                    if (task.Prices.Any(x => GameContext.Current.ResourcesContext[x.Key].Count < -x.Value * GoAllOutModifier)) return false;
                    // Turns left come from the remaining complexity over DurationModifier. With
                    // Complexity 10, Progress 6 and modifier 2 that is 2, so the ability is
                    // allowed. With Progress 8 it is 1, so it is refused.
                    var duration = Mathf.CeilToInt((task.Complexity - task.Progress) / task.DurationModifier);
                    return duration > 1;
                };
                p.VisibleCondition = delegate (CellContext cell)
                {
                    return cell.FindTask(WonderInProgressTaskTemplate.TaskName) != null;
                };
            });
    }

    /// <summary>
    /// SetState reads this entry back as a string and parses it as a Guid.
    /// </summary>
    public override TaskTemplateSourceState GetState()
    {
        return new TaskTemplateSourceState(this)
        {
            Variables =
            {
                { "_wonderId", _wonder.ModelID }
            }
        };
    }

    public override void SetState(TaskTemplateSourceState state)
    {
        _wonder = (Wonder)Model.GetByID(new Guid((string)state.Variables["_wonderId"]));
    }
}
