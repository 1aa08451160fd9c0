/*
 * Builds an endless, worker-free pasture upgrade with three bonuses: more food, more production,
 * or a wonder discount of 5. Food and production share one amount, computed once from the worker
 * food cost in the constructor and added to the pasture improvement's output on assign. The
 * pyramids bonus instead adds a global wonder discount modifier. A second triggered ability
 * removes the task, and the discount, once the cell has no pasture task. Bonus key and amount are
 * saved and restored unchanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PastureUpgradesTaskTemplate : TaskTemplateSource {
    public static readonly string BonusFood = "food";
    public static readonly string BonusProduction = "production";
    public static readonly string BonusPyramids = "pyramids";
    private static readonly Dictionary<string, string[]> _bonuses = new Dictionary<string, string[]> {
        {BonusFood, new[] {"icon_spike", "ability_pasture_upgrade_food_tooltip", "1"}},
        {BonusProduction, new[] {"icon_hammer", "ability_pasture_upgrade_production_tooltip", "1"}},
        {BonusPyramids, new[] {"icon_pyramids", "ability_pasture_upgrade_pyramids_tooltip", "5"}},
    };
    private string _bonus;
    private float _value;

    public PastureUpgradesTaskTemplate(string bonus, float workerFoodCost) {
        _bonus = bonus;
        _value = GetBonusValue(workerFoodCost);
    }

    /// <summary>
    /// Takes 0.1 of the cost, rounds it through MathUtility.UnsignedToFloor with 10 and clamps it
    /// to at least 0.1, so food and production get the same amount.
    /// </summary>
    public static float GetBonusValue(float cost) {
        return Mathf.Max(0.1f, MathUtility.UnsignedToFloor(0.1f * cost, 10));
    }

    public override TaskTemplate CreateTemplate() {
        return Template.Name("pasture_upgrade")
            .DynamicText((task, cell) => {
                if (_bonus == BonusPyramids) {
                    // Only the pyramids bonus shows its fixed table number; food and production
                    // show the computed amount.
                    return LocalizationManager.Get(_bonuses[_bonus][1], _bonuses[_bonus][2]);
                }

                return LocalizationManager.Get(_bonuses[_bonus][1], _value.ToString("0.#"));
            })
            .AssignRule(p => {
                p.WorkerRequired = false;
            })
            .WithParameters(p => {
                p.CancelableWhenEmpty = false;
                p.Endless = true;
                p.TaskIconId = _bonuses[_bonus][0];
                p.TaskBackgroundId = "work_green";
            })
            .TriggeredAbility(p => {
                // The food or production branch adds one entry; the pyramids branch leaves the
                // list empty and does not use it.
                var resources = new List<ResourceAmount>();

                if (_bonus == BonusFood) {
                    resources.Add(new ResourceAmount { ResourceId = "food", Amount = _value });
                    p.Effect = () => new ChangeImprovementProductivity("pasture", resources);
                }

                if (_bonus == BonusProduction) {
                    resources.Add(new ResourceAmount { ResourceId = "production", Amount = _value });
                    p.Effect = () => new ChangeImprovementProductivity("pasture", resources);
                }

                if (_bonus == BonusPyramids) {
                    // The modifier is added while this ability is configured; its effect is an
                    // empty CompoundEffect.
                    Global.AddWonderDiscountModifier(5);
                    p.Effect = () => new CompoundEffect();
                }

                p.AddTimingRule(new DefaultExpiredOnAssign());
            })
            .TriggeredAbility(p => {
                p.Condition = (cell) => cell.FindTask("pasture") == null;
                p.Effect = () => new RemoveTaskEffect("pasture_upgrade", (ctx, task) =>
                {
                    if (_bonus == BonusPyramids) {
                        // Removes the same 5 added on trigger; the two values must change
                        // together.
                        Global.RemoveWonderDiscountModifier(5);
                    }
                });
                p.AddTimingRule(new DefaultExpiredOnSourceChanged());
            });
    }

    public override TaskTemplateSourceState GetState() {
        return new TaskTemplateSourceState(this) {
            Variables = {
                ["_bonus"] = _bonus,
                ["_value"] = _value
            }
        };
    }

    public override void SetState(TaskTemplateSourceState state) {
        _bonus = (string)state.Variables["_bonus"];
        _value = Convert.ToSingle(state.Variables["_value"]);
    }
}
