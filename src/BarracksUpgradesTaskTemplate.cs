/*
 * Builds an endless, worker-free task that upgrades a barracks with one of two bonuses: extra army
 * output or a barracks discount. The bonus key selects the icon and tooltip from the table. The
 * amount is fixed once, from the worker food cost, in the constructor. One triggered ability
 * applies the bonus on assign. A second removes the task, and undoes the discount, once the cell
 * has no barracks task. GetState and SetState carry the key and amount across save and load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BarracksUpgradesTaskTemplate : TaskTemplateSource {
    public static readonly string BonusCost = "cost";
    public static readonly string BonusProduction = "production";
    /// <summary>
    /// Each entry holds an icon id, a tooltip localization key and a fixed tooltip number, read by
    /// index 0, 1 and 2. A bonus key missing from this table makes these lookups throw
    /// KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<string, string[]> _bonuses = new Dictionary<string, string[]> {
        {BonusProduction, new[] {"icon_warrior_plus", "ability_barracks_upgrade_productivity_tooltip", "2"}},
        {BonusCost, new[] {"icon_warrior_minus", "ability_barracks_upgrade_cost_tooltip", "5"}},
    };
    private string _bonus;
    private float _value;

    public BarracksUpgradesTaskTemplate(string bonus, float workerFoodCost) {
        _bonus = bonus;
        _value = GetBonusValue(workerFoodCost);
    }

    /// <summary>
    /// Multiplies the cost by 0.2, passes it through MathUtility.UnsignedToFloor with 10, then
    /// clamps the result to at least 0.1, so a cost that rounds to 0 still yields 0.1.
    /// </summary>
    public static float GetBonusValue(float cost) {
        return Mathf.Max(0.1f, MathUtility.UnsignedToFloor(0.2f * cost, 10));
    }

    public override TaskTemplate CreateTemplate() {
        return Template.Name("barraks_upgrade")
            .DynamicText((task, cell) => {
                if (_bonus == BonusProduction) {
                    return LocalizationManager.Get(_bonuses[_bonus][1], _value.ToString("0.#"));
                }

                // The cost bonus shows the fixed table number rather than the computed amount.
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
                    resources.Add(new ResourceAmount {ResourceId = "army", Amount = _value});
                    p.Effect = () => new ChangeImprovementProductivity("barraks", resources);
                }

                if (_bonus == BonusCost) {
                    // Added when the ability triggers; on load the effect is only restored.
                    p.Effect = () => new ActionOnResolveEffect(() => Global.AddBarracksDiscountModifier(5));
                }

                p.AddTimingRule(new DefaultExpiredOnAssign());
            })
            .TriggeredAbility(p => {
                p.Condition = (cell) => cell.FindTask("barraks") == null;
                p.Effect = () => new RemoveTaskEffect("barraks_upgrade", (ctx, task) =>
                {
                    if (_bonus == BonusCost) {
                        // Removes the same 5 that the trigger added; the two amounts must stay
                        // equal or the discount changes each time the task goes away.
                        Global.RemoveBarracksDiscountModifier(5);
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
        // Convert.ToSingle accepts any numeric type, so the amount loads whatever number type the
        // saved variable comes back as.
        _value = Convert.ToSingle(state.Variables["_value"]);
    }
}
