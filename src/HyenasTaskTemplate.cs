/*
 * Defines the hyena task. CreateTemplate chains a tooltip showing per-turn food losses taken from
 * Danger and an assign rule that keeps hyenas off river cells. It adds a triggered ability that
 * sets Danger and a food cost multiplier for all improvements from the relationship state, and a
 * removal rule that applies food cost 1 to all improvements. Migration and the activated attack,
 * worship, domesticate and feed abilities come from AnimalsTaskTemplateHelper. The class keeps no
 * state of its own, so GetState and SetState carry nothing.
 */
using System;
using System.Collections.Generic;

public class HyenasTaskTemplate : TaskTemplateSource
{
    public const string TaskName = "task_hyenas_name";
    public const string IconId = "icon_hyena";

    #region SETTINGS

    private const float DomesticatedBonus = 0.8f; //%

    private const float FoodBonus = 0f; //%

    #endregion

    #region BONUSES

    public static float ProductBonus => AnimalsTaskTemplateHelper.GetPredatorsKilledProductBonus();
    #endregion

    public override TaskTemplate CreateTemplate()
    {
        return Template
            .Name(TaskName)
            .DynamicText((ctx, cell) =>
            {
                var task = cell.FindTask(TaskName);
                // Danger doubles as the food lost per turn; the modifier ability below writes it,
                // so the tooltip follows the relationship state, e.g. 50 when aggressive.
                var foodLost = ctx.GetCharacteristic(CharacteristicType.Danger);
                var losts = foodLost > 0 ? LocalizationManager.Get("tooltip_losts_per_turn_text", foodLost, Consts.Resource.ResourceToIcon[Consts.Resource.Food]) : string.Empty;

                var domesticated = task.Has().DomesticatedStateIn(CharacteristicsConsts.DomesticatedStates.Domesticated);
                var value = ctx.GetCharacteristic(CharacteristicType.Relationship);
                var chance = Global.GetColorByValue(value, true);

                var productBonus = domesticated ? Global.GetIncomePerTurnString(DomesticatedBonus, Consts.Income.Signs.AuthoritySign) + "\n" : string.Empty;
                var domesticWarning = domesticated ? LocalizationManager.Get("animals_domesticated_tooltip_text") : string.Empty;

                // Keeps a line break when there is neither a loss line nor a domestication line,
                // so the localized layout does not collapse.
                productBonus = string.IsNullOrEmpty(losts + productBonus) ? "\n" : productBonus;

                // Endless tasks show no countdown; otherwise Complexity minus Progress, e.g. 20 -
                // 8 = 12.
                var turnsLeft = task.Endless ? string.Empty : LocalizationManager.Get("turns_left_text", ctx.Complexity - ctx.Progress);

                return LocalizationManager.Get("task_hyenas_text", losts, productBonus, chance, ctx.GetCharacteristic(CharacteristicType.Relationship), ctx.GetCharacteristicState(CharacteristicType.Relationship).Trim(),
                    domesticWarning,
                    turnsLeft);
            })
            .Complexity(20)
            .Characteristics(CharacteristicType.Relationship, CharacteristicType.CityBinded, CharacteristicType.Domesticated, CharacteristicType.Danger)
            .WithParameters(p =>
            {
                p.TaskIconId = IconId;
                p.TaskBackgroundId = "work_red";
                p.CancelableByImprovement = false;
            })
            .AssignRule(p =>
            {
                p.WorkerRequired = false;
                // Both the landscape and the land type are checked, so a cell is refused if either
                // one matches its water ID.
                p.Condition = (task, cell) =>
                {
                    //  hyenas cant spawn in the river
                    var cellLandscapeId = cell.CellLandscape.ID;
                    var cellLandTypeId = cell.CellLandType.ID;
                    return cellLandscapeId != "h_river" && cellLandTypeId != "e_purewater";
                };
            })

            .RemovedRule(p =>
            {
                // On removal, every improvement gets a food cost factor of 1, the same value the
                // modifier below uses for the neutral state.
                p.Effect = () => new ChangeAllImprovementsCostEffect(new Dictionary<string, float>()
                {
                    { Consts.Resource.Food, 1f }
                });
            })

            .TriggeredAbility(p =>
            {
                // The modifier callback also writes Danger as a side effect, so each run both sets
                // the food multiplier and refreshes the value the tooltip reads.
                p.Effect = () => new ChangeModifierModifiersEffect(TaskName, ctx =>
                    {
                        var costMul = 1f;
                        var task = ctx.FindTask(TaskName);
                        // If the task is missing, Danger is left untouched and the multiplier
                        // stays 1.
                        if (task != null)
                        {
                            // Aggressive gives Danger 50 and multiplier 0.5, distrustful gives 25
                            // and 0.75, and any other state gives 0 and 1.
                            if (task.Has().RelationshipStateIn(CharacteristicsConsts.RelationshipStates.Aggressive))
                            {
                                task.SetCharacteristic(CharacteristicType.Danger, 50f);
                                costMul = 0.5f;
                            }
                            else if (task.Has().RelationshipStateIn(CharacteristicsConsts.RelationshipStates.Distrustful))
                            {
                                task.SetCharacteristic(CharacteristicType.Danger, 25f);
                                costMul = 0.75f;
                            }
                            else
                            {
                                task.SetCharacteristic(CharacteristicType.Danger, 0);
                                costMul = 1;
                            }
                        }

                        // Only the food entry is modified, applied to all improvements selected
                        // under the "cells" key.
                        return new Dictionary<string, TaskPriceModifiers>()
                        {
                            {
                                Consts.Resource.Food, new TaskPriceModifiers()
                                {
                                    MultiplyModifier = costMul
                                }
                            }
                        };
                    },
                    ChangeModifierModifiersEffect.AllImprovements("cells"));
                // The modifier is tied to a timing rule based on changes to its source rather than
                // to a fixed turn count.
                p.TimingRules.Add(new DefaultExpiredOnSourceChanged());
            })

            //Hyena migration
            .TriggeredAbility(p =>
            {
                p.Effect = () => new RemoveTaskEffect(TaskName, null, true,
                    LocalizationManager.Get("effect_animals_migration_failed_text",
                        LocalizationManager.Get(TaskName)), IconId, "menu_red");
            })
            .TriggeredAbility(p =>
            {
                // Migration gets a filter that excludes river landscapes; it matches the assign
                // rule's landscape check but not its land type check.
                AnimalsTaskTemplateHelper.PredatorMigrateAbility<HyenasTaskTemplate>(p, TaskName, IconId, TaskName,
                    cell => cell.CellLandscape.ID != "h_river");
            })
            .ActivatedAbility(p =>
            {
                // The completion text and the reward both use ProductBonus as read when this
                // lambda runs.
                AnimalsTaskTemplateHelper.AttackAbility(p, TaskName, TaskName,
                    "ability_attack_hyenas_start_text",
                    "task_attack_hyenas_text",
                    LocalizationManager.Get("task_attack_hyenas_completed_text", ProductBonus), IconId,
                    0, 30, ProductBonus);
            })
            .ActivatedAbility(p =>
            {
                AnimalsTaskTemplateHelper.WorshipAbility(p, TaskName, TaskName, IconId, true);
            })
            .ActivatedAbility(p =>
            {
                AnimalsTaskTemplateHelper.DomesticateAbility(p, TaskName, TaskName, IconId, DomesticatedBonus, true);
            })
            .ActivatedAbility(p =>
            {
                AnimalsTaskTemplateHelper.FeedAbility(p, TaskName, TaskName, IconId);
            });
    }

    public override TaskTemplateSourceState GetState()
    {
        // No variables are stored, because this template keeps no per-instance flags.
        return new TaskTemplateSourceState(this);
    }

    /// <summary>
    /// Nothing to restore, matching GetState.
    /// </summary>
    public override void SetState(TaskTemplateSourceState state)
    {
    }
}
