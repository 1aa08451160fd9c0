/*
 * Builds an endless, worker-free jewellery workshop upgrade that either adds luxury output to the
 * workshop improvement or adds a temple bonus modifier of 5. The luxury amount is derived once
 * from the worker food cost in the constructor. The first triggered ability applies the bonus on
 * assign. The second removes the task, undoing the temple modifier, once the cell has no task
 * named workshop. Key and amount are carried through GetState and SetState.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class JewelleryWorkshopUpgradesTaskTemplate : TaskTemplateSource {
    public static readonly string BonusCost = "cost";
    public static readonly string BonusProduction = "production";
    private static readonly Dictionary<string, string[]> _bonuses = new Dictionary<string, string[]> {
        {BonusProduction, new[] {"icon_luxury", "ability_jewellery_workshop_upgrade_luxury_tooltip", "0.5"}},
        {BonusCost, new[] {"icon_temple", "ability_jewellery_workshop_upgrade_cost_tooltip", "5"}},
    };
    private string _bonus;
    private float _value;

    public JewelleryWorkshopUpgradesTaskTemplate(string bonus, float workerFoodCost) {
        _bonus = bonus;
        _value = GetBonusValue(workerFoodCost);
    }

    /// <summary>
    /// Takes 0.05 of the cost, rounds it through MathUtility.UnsignedToFloor with 10 and clamps it
    /// to at least 0.1.
    /// </summary>
    public static float GetBonusValue(float cost) {
        return Mathf.Max(0.1f, MathUtility.UnsignedToFloor(0.05f * cost, 10));
    }

    public override TaskTemplate CreateTemplate() {
        return Template.Name("jewellery_workshop_upgrade")
            .DynamicText((task, cell) => {
                if (_bonus == BonusProduction) {
                    return LocalizationManager.Get(_bonuses[_bonus][1], _value.ToString("0.#"));
                }

                // The cost bonus shows the fixed table number 5 instead of the computed amount.
                return LocalizationManager.Get(_bonuses[_bonus][1], _bonuses[_bonus][2]);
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
                var resources = new List<ResourceAmount>();

                if (_bonus == BonusProduction) {
                    // The production key raises the luxury resource, not production, on the
                    // improvement named workshop.
                    resources.Add(new ResourceAmount { ResourceId = "luxury", Amount = _value });
                    p.Effect = () => new ChangeImprovementProductivity("workshop", resources);
                }

                if (_bonus == BonusCost) {
                    // The modifier is added while the ability is configured; the effect itself is
                    // an empty CompoundEffect.
                    Global.AddTempleBonusModifier(5);
                    p.Effect = () => new CompoundEffect();
                }

                p.AddTimingRule(new DefaultExpiredOnAssign());
            })
            .TriggeredAbility(p => {
                p.Condition = (cell) => cell.FindTask("workshop") == null;
                p.Effect = () => new RemoveTaskEffect("jewellery_workshop_upgrade", (ctx, task) =>
                {
                    if (_bonus == BonusCost) {
                        // Must match the 5 added on trigger so that the temple bonus returns to
                        // its prior level.
                        Global.RemoveTempleBonusModifier(5);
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
