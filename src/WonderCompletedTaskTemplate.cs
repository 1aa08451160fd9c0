/*
 * Builds the endless template, which needs no worker, that stays on a cell once a given wonder is
 * finished. It is named after the wonder's id and marked with IsWonder. Its icon and background
 * come from the wonder's ability asset. A triggered ability turns the wonder's rent into an
 * AddSourceToResourceEffect. An activated ability with an empty CompoundEffect only carries a
 * tooltip, which follows the create-wonder one but leaves out the cost and scales bonuses by the
 * task's own BonusModifier. State saves the wonder's ModelID and the task name.
 */
using Events;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class WonderCompletedTaskTemplate : TaskTemplateSource
{
    private Wonder _wonder;
    /// <summary>
    /// Taken from the wonder id at construction and saved on its own, so a loaded game keeps the
    /// stored name.
    /// </summary>
    private string _taskName;

    public WonderCompletedTaskTemplate(Wonder wonder)
    {
        _wonder = wonder;
        _taskName = _wonder.Id;
    }

    public override TaskTemplate CreateTemplate()
    {
        return Template.Name(_taskName)
            .IsWonder()
            .AssignRule(delegate (TaskAssignRule.Parameters p)
                {
                    p.WorkerRequired = false;
                })
            .WithParameters(delegate (TaskParameters p)
                {
                    // The wonder's AbilityId must be a key in AbilityAssets, or this lookup fails.
                    var ability = GameContext.Current.AbilityAssets[_wonder.AbilityId];
                    p.TaskIconId = ability.IconId;
                    p.TaskBackgroundId = ability.BackgroundId;
                    p.CancelableWhenEmpty = false;
                    p.Endless = true;

                    // district визуализация
                    p.WorkerAnimationId = "work_man_worshiping";
                    p.WorkerBackgroundId = "district_temple";
    
                })
            .TriggeredAbility(delegate (TriggeredAbilityParameters p) // wonder resource income ability
                {
                    p.Text = string.Empty;
                    // The rent list is read when the effect is created, not when the template is
                    // built.
                    p.Effect = () => new AddSourceToResourceEffect(_wonder.GetRent().ToArray());
                    p.AddTimingRule(new DefaultExpiredOnAssign());
                })
            .ActivatedAbility(delegate (ActivatedAbilityParameters p)
                {
                    p.Name = _wonder.AbilityId;
                    p.Effect = () => new CompoundEffect();

					p.DynamicText = (IEffectSource source) =>
					{
						string title = LocalizationManager.Get(Global.GetWonderTitleId(_wonder.Id));
						// The completed description key is the ability id plus "_completed".
						string desc = LocalizationManager.Get(_wonder.AbilityId + "_completed");
						List<ResourceAmount> rents = _wonder.GetRent();
						string rent = LocalizationManager.Get("wonder_rent_text", String.Join(" ", rents.Select(x => string.Format("-{0} <icon={1}/>", x.Amount.ToString("0.#"), Consts.Resource.ResourceToIcon[x.ResourceId])).ToArray()));
						List<ResourceAmount>bonuses = _wonder.GetBonus();
						// Bonuses are scaled by this task's BonusModifier instead of the global
						// bonus. An amount of 2 with a modifier of 1.5 shows "3". As in the create
						// template, one entry selects wonder_bonus_1 and any other count shows the
						// first two entries.
						string bonus = bonuses.Count == 1 
							? LocalizationManager.Get("wonder_bonus_text", 
								LocalizationManager.Get("wonder_bonus_1", 
									(bonuses[0].Amount * source.Task.BonusModifier).ToString("0.#"),
									Consts.Resource.ResourceToIcon[bonuses[0].ResourceId]))
							: LocalizationManager.Get("wonder_bonus_text", 
							LocalizationManager.Get("wonder_bonus_2",
									(bonuses[0].Amount * source.Task.BonusModifier).ToString("0.#"),
									Consts.Resource.ResourceToIcon[bonuses[0].ResourceId],
									(bonuses[1].Amount * source.Task.BonusModifier).ToString("0.#"),
									Consts.Resource.ResourceToIcon[bonuses[1].ResourceId]));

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
						
						// The cost slot and the last two slots are left empty, because a finished
						// wonder has no cost or follow-up project.
						return LocalizationManager.Get("created_wonder_tooltip", title, desc, string.Empty, rent, bonus, string.Empty, string.Empty);
					};

                })
        ;
    }

    public override TaskTemplateSourceState GetState()
    {
        return new TaskTemplateSourceState(this)
        {
            Variables =
            {
                { "_wonderId", _wonder.ModelID },
                { "_taskName", _taskName }
            }
        };
    }

    public override void SetState(TaskTemplateSourceState state)
    {
        _wonder = (Wonder)Model.GetByID(new Guid((string)state.Variables["_wonderId"]));
        // The name is restored from the saved value, not rebuilt from the wonder id.
        _taskName = (string)state.Variables["_taskName"];
    }
}
