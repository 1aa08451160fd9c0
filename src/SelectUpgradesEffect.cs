/*
 * Replaces the activated abilities of the source cell's current task with upgrade choices chosen
 * by improvement id: pasture, field_grain, field_flax, workshop, jewellery_workshop or barraks.
 * Most choices, when activated, create an upgrade task through CreateUpgradeTaskEffect with a
 * bonus from the matching upgrades template, then remove the current task. Bonus choices instead
 * send a notification and grant a one-off resource amount derived from the worker food cost. Every
 * choice's removal callback sets the RandomImprovementUpgrade event's duration to zero, and the
 * list is written to the task last.
 */
using System.Collections.Generic;
using UnityEngine;

public class SelectUpgradesEffect : Effect
{
    /// <summary>
    /// Selects which block of choices is built; an id matching none of the branches leaves the list
    /// empty.
    /// </summary>
    private readonly string _improvementId;
    /// <summary>
    /// Feeds the tooltip values and the one-off bonus amounts, and is passed on to each created
    /// upgrade task.
    /// </summary>
    private float _workerFoodCost;

    /// <summary>
    /// Stores the inputs only; nothing is built until ResolveEffect runs.
    /// </summary>
    public SelectUpgradesEffect(string improvementId, float workerFoodCost)
    {
        _improvementId = improvementId;
        _workerFoodCost = workerFoodCost;
    }

    /// <summary>
    /// Builds the choices for the current improvement and attaches them to the task; a second call
    /// builds a new list and replaces the old one.
    /// </summary>
    protected override void ResolveEffect()
    {
        // Assigned to the task even when empty, so an unmatched id clears the task's previous
        // abilities.
        var abilities = new List<ActivatedAbility>();

        // Reused as a scratch slot; each new ability is added to the list before the variable is
        // overwritten.
        ActivatedAbility ability = null;

        // Pasture offers food, production and pyramid upgrades, all through
        // PastureUpgradesTaskTemplate.
        if (_improvementId == "pasture")
        {
            // Effect is a factory, so a fresh CompoundEffect is built on each activation;
            // Source.Task.Name inside it is read at that moment through this effect, not copied
            // now.
            ability = new ActivatedAbility(new ActivatedAbilityParameters
            {
                Name = "ability_pasture_upgrade_food",
                DynamicText = source => LocalizationManager.Get("ability_pasture_upgrade_food_tooltip",
                    PastureUpgradesTaskTemplate.GetBonusValue(_workerFoodCost).ToString("0.#")),
                Effect = () =>
                    new CompoundEffect(
                        new CreateUpgradeTaskEffect(_improvementId,
                            PastureUpgradesTaskTemplate.BonusFood,
                            _workerFoodCost),
                        new RemoveTaskEffect(
                            Source.Task.Name, (cell, taskContext) =>
                            {
                                // The removal callback runs only when RemoveTaskEffect finds the
                                // named task on the cell, so this reset is skipped if the task is
                                // already gone.
                                GameContext.Current.Events["RandomImprovementUpgrade"].Duration = 0;
                            },notification:"",iconId:"",removeWorker:false))
            });

            // The order of the Add calls sets the order of the choices in the list.
            abilities.Add(ability);

            // Same pattern as the food choice but with the production bonus constant. Both
            // tooltips show the template's GetBonusValue for the food cost in format "0.#", e.g. 4
            // shows "4" and 2.5 shows "2.5".
            ability = new ActivatedAbility(new ActivatedAbilityParameters
            {
                Name = "ability_pasture_upgrade_production",
                DynamicText = source => LocalizationManager.Get("ability_pasture_upgrade_production_tooltip",
                    PastureUpgradesTaskTemplate
                        .GetBonusValue(_workerFoodCost)
                        .ToString("0.#")),
                Effect = () =>
                    new CompoundEffect(
                        new CreateUpgradeTaskEffect(_improvementId,
                            PastureUpgradesTaskTemplate.BonusProduction,
                            _workerFoodCost),
                        new RemoveTaskEffect(
                            Source.Task.Name, (cell, taskContext) =>
                            {
                                GameContext.Current.Events["RandomImprovementUpgrade"].Duration = 0;
                            },notification:"",iconId:"",removeWorker:false))
            });

            abilities.Add(ability);

            // The tooltip takes the literal 5 rather than a value computed from the worker food
            // cost.
            ability = new ActivatedAbility(new ActivatedAbilityParameters
            {
                Name = "ability_pasture_upgrade_pyramids",
                DynamicText = source => LocalizationManager.Get("ability_pasture_upgrade_pyramids_tooltip", 5),
                Effect = () =>
                    new CompoundEffect(
                        new CreateUpgradeTaskEffect(_improvementId,
                            PastureUpgradesTaskTemplate.BonusPyramids,
                            _workerFoodCost),
                        new RemoveTaskEffect(
                            Source.Task.Name, (cell, taskContext) =>
                            {
                                GameContext.Current.Events["RandomImprovementUpgrade"].Duration = 0;
                            },notification:"",iconId:"",removeWorker:false))
            });

            // Pasture adds three choices and no one-off grant, unlike every other branch.
            abilities.Add(ability);
        }

        // The branches are separate ifs rather than else-ifs, but the id can equal only one
        // literal, so at most one block runs.
        if (_improvementId == "field_grain")
        {
            // The grain food choice mirrors the pasture one, using FieldGrainUpgradesTaskTemplate
            // for both the tooltip value and the bonus constant.
            ability = new ActivatedAbility(new ActivatedAbilityParameters
            {
                Name = "ability_field_grain_upgrade_food",
                DynamicText = source => LocalizationManager.Get("ability_field_grain_upgrade_food_tooltip",
                    FieldGrainUpgradesTaskTemplate
                        .GetBonusValue(_workerFoodCost)
                        .ToString("0.#")),
                Effect = () =>
                    new CompoundEffect(
                        new CreateUpgradeTaskEffect(_improvementId,
                            FieldGrainUpgradesTaskTemplate.BonusFood,
                            _workerFoodCost),
                        new RemoveTaskEffect(
                            Source.Task.Name, (cell, taskContext) =>
                            {
                                GameContext.Current.Events["RandomImprovementUpgrade"].Duration = 0;
                            },notification:"",iconId:"",removeWorker:false))
            });

            abilities.Add(ability);

            // The population tooltip uses the fixed literal 10 instead of a value derived from the
            // cost.
            ability = new ActivatedAbility(new ActivatedAbilityParameters
            {
                Name = "ability_field_grain_upgrade_population",
                DynamicText = source => LocalizationManager.Get("ability_field_grain_upgrade_population_tooltip", 10),
                Effect = () =>
                    new CompoundEffect(
                        new CreateUpgradeTaskEffect(_improvementId,
                            FieldGrainUpgradesTaskTemplate.BonusPopulation,
                            _workerFoodCost),
                        new RemoveTaskEffect(
                            Source.Task.Name, (cell, taskContext) =>
                            {
                                GameContext.Current.Events["RandomImprovementUpgrade"].Duration = 0;
                            },notification:"",iconId:"",removeWorker:false))
            });

            abilities.Add(ability);

            // Computed once per resolve and captured by both the tooltip and the grant, so the
            // number shown and the amount added are the same value. It takes 0.4 of the cost,
            // passes it through UnsignedToFloor with 10, and CeilToInt rounds the result up to a
            // whole number.
            var foodAmount = Mathf.CeilToInt(MathUtility.UnsignedToFloor(0.4f * _workerFoodCost, 10f));

            // Bonus choices create no upgrade task; their compound pairs a harvest notification
            // with the task removal that carries the grant.
            ability = new ActivatedAbility(new ActivatedAbilityParameters
            {
                Name = "ability_field_grain_upgrade_food_bonus",
                DynamicText = source => LocalizationManager.Get("ability_field_grain_upgrade_food_bonus_tooltip", foodAmount),
                Effect = () =>
                    new CompoundEffect(
                        new SendNotificationEffect(
                            LocalizationManager.Get("ability_field_grain_upgrade_food_bonus_notification", foodAmount),
                            "icon_harvest", "menu_gray"),
                        new RemoveTaskEffect(
                            Source.Task.Name, (cell, taskContext) =>
                            {
                                // Food is added inside the removal callback, so it is granted only
                                // when the current task is still found and cancelled.
                                GameContext.Current.ResourcesContext["food"].Count += foodAmount;
                                // Set after the grant inside the same callback, so both depend on
                                // the task being found.
                                GameContext.Current.Events["RandomImprovementUpgrade"].Duration = 0;
                            },notification:"",iconId:"",removeWorker:false))
            });

            abilities.Add(ability);
        }

        // Flax uses two template values: GetProductionValue for the production choice and
        // GetLuxuryValue for the luxury one.
        if (_improvementId == "field_flax")
        {
            ability = new ActivatedAbility(new ActivatedAbilityParameters
            {
                Name = "ability_field_flax_upgrade_production",
                DynamicText = source => LocalizationManager.Get("ability_field_flax_upgrade_production_tooltip",
                    FieldFlaxUpgradesTaskTemplate
                        .GetProductionValue(_workerFoodCost)
                        .ToString("0.#")),
                Effect = () =>
                    new CompoundEffect(
                        new CreateUpgradeTaskEffect(_improvementId,
                            FieldFlaxUpgradesTaskTemplate.BonusProduction,
                            _workerFoodCost),
                        new RemoveTaskEffect(
                            Source.Task.Name, (cell, taskContext) =>
                            {
                                GameContext.Current.Events["RandomImprovementUpgrade"].Duration = 0;
                            },notification:"",iconId:"",removeWorker:false))
            });

            abilities.Add(ability);

            // The luxury choice pairs GetLuxuryValue in the tooltip with the BonusLuxury constant
            // for the created task.
            ability = new ActivatedAbility(new ActivatedAbilityParameters
            {
                Name = "ability_field_flax_upgrade_luxury",
                DynamicText = source => LocalizationManager.Get("ability_field_flax_upgrade_luxury_tooltip",
                    FieldFlaxUpgradesTaskTemplate
                        .GetLuxuryValue(_workerFoodCost)
                        .ToString("0.#")),
                Effect = () =>
                    new CompoundEffect(
                        new CreateUpgradeTaskEffect(_improvementId,
                            FieldFlaxUpgradesTaskTemplate.BonusLuxury,
                            _workerFoodCost),
                        new RemoveTaskEffect(
                            Source.Task.Name, (cell, taskContext) =>
                            {
                                GameContext.Current.Events["RandomImprovementUpgrade"].Duration = 0;
                            },notification:"",iconId:"",removeWorker:false))
            });

            abilities.Add(ability);

            // Same 0.4 scaling as the grain food bonus, here granted as production.
            var productionAmount = Mathf.CeilToInt(MathUtility.UnsignedToFloor(0.4f * _workerFoodCost, 10f));

            // The tooltip, the notification text and the grant all use the productionAmount
            // computed above.
            ability = new ActivatedAbility(new ActivatedAbilityParameters
            {
                Name = "ability_field_flax_upgrade_production_bonus",
                DynamicText = source => LocalizationManager.Get("ability_field_flax_upgrade_production_bonus_tooltip", productionAmount),
                Effect = () =>
                    new CompoundEffect(
                        new SendNotificationEffect(
                            LocalizationManager.Get("ability_field_flax_upgrade_production_bonus_notification", productionAmount),
                            "icon_harvest", "menu_gray"),
                        new RemoveTaskEffect(
                            Source.Task.Name, (cell, taskContext) =>
                            {
                                // Added to the global production resource, not to the cell, and
                                // only when the task removal finds its target.
                                GameContext.Current.ResourcesContext["production"].Count += productionAmount;
                                GameContext.Current.Events["RandomImprovementUpgrade"].Duration = 0;
                            },notification:"",iconId:"",removeWorker:false))
            });

            abilities.Add(ability);
        }

        // The workshop offers a production upgrade, a cost upgrade and a one-off production grant.
        if (_improvementId == "workshop")
        {
            // The production upgrade tooltip uses WorkshopUpgradesTaskTemplate.GetBonusValue with
            // the food cost.
            ability = new ActivatedAbility(new ActivatedAbilityParameters
            {
                Name = "ability_workshop_upgrade_production",
                DynamicText =
                    source => LocalizationManager.Get("ability_workshop_upgrade_production_tooltip",
                        WorkshopUpgradesTaskTemplate
                            .GetBonusValue(_workerFoodCost)
                            .ToString("0.#")),
                Effect = () =>
                    new CompoundEffect(
                        new CreateUpgradeTaskEffect(_improvementId,
                            WorkshopUpgradesTaskTemplate.BonusProduction,
                            _workerFoodCost),
                        new RemoveTaskEffect(
                            Source.Task.Name, (cell, taskContext) =>
                            {
                                GameContext.Current.Events["RandomImprovementUpgrade"].Duration = 0;
                            },notification:"",iconId:"",removeWorker:false))
            });

            abilities.Add(ability);

            // The cost choice tooltip shows the literal 5; the created task carries
            // WorkshopUpgradesTaskTemplate.BonusCost.
            ability = new ActivatedAbility(new ActivatedAbilityParameters
            {
                Name = "ability_workshop_upgrade_cost",
                DynamicText =
                    source => LocalizationManager.Get("ability_workshop_upgrade_cost_tooltip",
                        5),
                Effect = () =>
                    new CompoundEffect(
                        new CreateUpgradeTaskEffect(_improvementId,
                            WorkshopUpgradesTaskTemplate.BonusCost,
                            _workerFoodCost),
                        new RemoveTaskEffect(
                            Source.Task.Name, (cell, taskContext) =>
                            {
                                GameContext.Current.Events["RandomImprovementUpgrade"].Duration = 0;
                            },notification:"",iconId:"",removeWorker:false))
            });

            abilities.Add(ability);

            // Local to this branch and computed the same way as the flax value: 0.4 of the cost,
            // passed through UnsignedToFloor with 10, then rounded up.
            var productionAmount = Mathf.CeilToInt(MathUtility.UnsignedToFloor(0.4f * _workerFoodCost, 10f));

            // The production bonus notification uses the hoe icon; otherwise it matches the flax
            // bonus choice.
            ability = new ActivatedAbility(new ActivatedAbilityParameters
            {
                Name = "ability_workshop_upgrade_production_bonus",
                DynamicText = source =>
                    LocalizationManager
                        .Get("ability_workshop_upgrade_production_bonus_tooltip", productionAmount),
                Effect = () =>
                    new CompoundEffect(
                        new SendNotificationEffect(
                            LocalizationManager
                                .Get("ability_workshop_upgrade_production_bonus_notification", productionAmount),
                            "icon_hoe", "menu_gray"),
                        new RemoveTaskEffect(
                            Source.Task.Name, (cell, taskContext) =>
                            {
                                // Same grant path as flax: global production, added in the removal
                                // callback once CancelTask has run on the found task.
                                GameContext.Current.ResourcesContext["production"].Count += productionAmount;
                                GameContext.Current.Events["RandomImprovementUpgrade"].Duration = 0;
                            },notification:"",iconId:"",removeWorker:false))
            });

            abilities.Add(ability);
        }

        // The jewellery workshop uses a 0.2 factor for its luxury grant instead of 0.4.
        if (_improvementId == "jewellery_workshop")
        {
            // The tooltip value comes from JewelleryWorkshopUpgradesTaskTemplate.GetBonusValue for
            // the cost.
            ability = new ActivatedAbility(new ActivatedAbilityParameters
            {
                Name = "ability_jewellery_workshop_upgrade_luxury",
                DynamicText =
                    source => LocalizationManager.Get("ability_jewellery_workshop_upgrade_luxury_tooltip",
                        JewelleryWorkshopUpgradesTaskTemplate
                            .GetBonusValue(_workerFoodCost)
                            .ToString("0.#")),
                Effect = () =>
                    new CompoundEffect(
                        new CreateUpgradeTaskEffect(_improvementId,
                            JewelleryWorkshopUpgradesTaskTemplate.BonusProduction,
                            _workerFoodCost),
                        new RemoveTaskEffect(
                            Source.Task.Name, (cell, taskContext) =>
                            {
                                GameContext.Current.Events["RandomImprovementUpgrade"].Duration = 0;
                            },notification:"",iconId:"",removeWorker:false))
            });

            abilities.Add(ability);

            // The cost choice shows the literal 5 and creates a task with
            // JewelleryWorkshopUpgradesTaskTemplate.BonusCost.
            ability = new ActivatedAbility(new ActivatedAbilityParameters
            {
                Name = "ability_jewellery_workshop_upgrade_cost",
                DynamicText =
                    source => LocalizationManager.Get("ability_jewellery_workshop_upgrade_cost_tooltip",
                        5),
                Effect = () =>
                    new CompoundEffect(
                        new CreateUpgradeTaskEffect(_improvementId,
                            JewelleryWorkshopUpgradesTaskTemplate.BonusCost,
                            _workerFoodCost),
                        new RemoveTaskEffect(
                            Source.Task.Name, (cell, taskContext) =>
                            {
                                GameContext.Current.Events["RandomImprovementUpgrade"].Duration = 0;
                            },notification:"",iconId:"",removeWorker:false))
            });

            abilities.Add(ability);

            // With a cost of 50, 0.2 * 50 gives 10 before UnsignedToFloor, where the 0.4 branches
            // would give 20.
            var luxuryAmount = Mathf.CeilToInt(MathUtility.UnsignedToFloor(0.2f * _workerFoodCost, 10f));

            // The jug icon notification and the luxury grant share luxuryAmount, so the text and
            // the grant agree.
            ability = new ActivatedAbility(new ActivatedAbilityParameters
            {
                Name = "ability_jewellery_workshop_upgrade_luxury_bonus",
                DynamicText = source =>
                    LocalizationManager
                        .Get("ability_jewellery_workshop_upgrade_luxury_bonus_tooltip", luxuryAmount),
                Effect = () =>
                    new CompoundEffect(
                        new SendNotificationEffect(
                            LocalizationManager
                                .Get("ability_jewellery_workshop_upgrade_luxury_bonus_notification", luxuryAmount),
                            "icon_jug_painted", "menu_gray"),
                        new RemoveTaskEffect(
                            Source.Task.Name, (cell, taskContext) =>
                            {
                                // Granted to the global luxury resource inside the removal
                                // callback, under the same found-task condition.
                                GameContext.Current.ResourcesContext["luxury"].Count += luxuryAmount;
                                GameContext.Current.Events["RandomImprovementUpgrade"].Duration = 0;
                            },notification:"",iconId:"",removeWorker:false))
            });

            abilities.Add(ability);
        }

        // The barracks branch offers productivity and cost upgrades plus a one-off army grant.
        if (_improvementId == "barraks")
        {
            // The productivity choice uses BarracksUpgradesTaskTemplate.GetBonusValue in its
            // tooltip and BonusProduction for the created task.
            ability = new ActivatedAbility(new ActivatedAbilityParameters
            {
                Name = "ability_barracks_upgrade_productivity",
                DynamicText =
                    source => LocalizationManager.Get("ability_barracks_upgrade_productivity_tooltip",
                        BarracksUpgradesTaskTemplate
                            .GetBonusValue(_workerFoodCost)
                            .ToString("0.#")),
                Effect = () =>
                    new CompoundEffect(
                        new CreateUpgradeTaskEffect(_improvementId,
                            BarracksUpgradesTaskTemplate.BonusProduction,
                            _workerFoodCost),
                        new RemoveTaskEffect(
                            Source.Task.Name, (cell, taskContext) =>
                            {
                                GameContext.Current.Events["RandomImprovementUpgrade"].Duration = 0;
                            },notification:"",iconId:"",removeWorker:false))
            });

            abilities.Add(ability);

            // The cost choice shows the literal 5, as the workshop and jewellery cost choices do.
            ability = new ActivatedAbility(new ActivatedAbilityParameters
            {
                Name = "ability_barracks_upgrade_cost",
                DynamicText =
                    source => LocalizationManager.Get("ability_barracks_upgrade_cost_tooltip",
                        5 ),
                Effect = () =>
                    new CompoundEffect(
                        new CreateUpgradeTaskEffect(_improvementId,
                            BarracksUpgradesTaskTemplate.BonusCost,
                            _workerFoodCost),
                        new RemoveTaskEffect(
                            Source.Task.Name, (cell, taskContext) =>
                            {
                                GameContext.Current.Events["RandomImprovementUpgrade"].Duration = 0;
                            }, notification:"",iconId:"",removeWorker:false))
            });

            abilities.Add(ability);

            // Here the cost is multiplied by 0.2 and by 10, i.e. twice the cost, before
            // UnsignedToFloor: a cost of 15 gives 30.
            var productionAmount = Mathf.CeilToInt(MathUtility.UnsignedToFloor(0.2f * _workerFoodCost * 10f, 10f));

            // The tooltip, the notification and the army grant share productionAmount, fixed when
            // this effect resolves.
            ability = new ActivatedAbility(new ActivatedAbilityParameters
            {
                Name = "ability_barracks_upgrade_productivity_bonus",
                DynamicText = source =>
                    LocalizationManager
                        .Get("ability_barracks_upgrade_productivity_bonus_tooltip", productionAmount),
                Effect = () =>
                    new CompoundEffect(
                        new SendNotificationEffect(
                            LocalizationManager
                                .Get("ability_barracks_upgrade_productivity_bonus_notification", productionAmount),
                            "icon_warrior_stand", "menu_gray"),
                        new RemoveTaskEffect(
                            Source.Task.Name, (cell, taskContext) =>
                            {
                                // The grant goes to the army resource, again only when the task
                                // removal finds its target.
                                GameContext.Current.ResourcesContext["army"].Count += productionAmount;
                                GameContext.Current.Events["RandomImprovementUpgrade"].Duration = 0;
                            },notification:"",iconId:"",removeWorker:false))
            });

            abilities.Add(ability);
        }

        // The task is looked up again by the source task's name, and its ability list is replaced
        // rather than extended.
        var taskContext = Source.Cell.FindTask(Source.Task.Name);
        taskContext.ActivatedAbilities = abilities;
    }
}
