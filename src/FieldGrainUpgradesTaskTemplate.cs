/*
 * Builds an endless, worker-free grain field upgrade that grants either more food from the field
 * or a workers food discount. The food amount comes from the worker food cost, once, in the
 * constructor; the population bonus uses a fixed 10. The first triggered ability applies the bonus
 * on assign. The second removes the task and takes back the discount once the cell has no
 * field_grain task. Bonus key and amount are saved and loaded unchanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FieldGrainUpgradesTaskTemplate : TaskTemplateSource {
    public static readonly string BonusFood = "food";
    public static readonly string BonusPopulation = "population";
    private static readonly Dictionary<string, string[]> _bonuses = new Dictionary<string, string[]> {
        {BonusFood, new[] {"icon_spike", "ability_field_grain_upgrade_food_tooltip", "1"}},
        {BonusPopulation, new[] {"icon_egyptian_plus", "ability_field_grain_upgrade_population_tooltip", "10"}},
    };
    private string _bonus;
    private float _value;

    public FieldGrainUpgradesTaskTemplate(string bonus, float workerFoodCost) {
        _bonus = bonus;
        _value = GetBonusValue(workerFoodCost);
    }

    /// <summary>
    /// Takes 0.1 of the cost, rounds it through MathUtility.UnsignedToFloor with 10 and clamps it
    /// to at least 0.1.
    /// </summary>
    public static float GetBonusValue(float cost) {
        return Mathf.Max(0.1f, MathUtility.UnsignedToFloor(0.1f * cost, 10));
    }

    public override TaskTemplate CreateTemplate() {
        return Template.Name("field_grain_upgrade")
            .DynamicText((task, cell) => {
                if (_bonus == BonusFood) {
                    return LocalizationManager.Get(_bonuses[_bonus][1], _value.ToString("0.#"));
                }

                // The population bonus shows the fixed table number, which matches the 10 passed
                // to the modifier below.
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
                if (_bonus == BonusFood) {
                    var resources = new List<ResourceAmount>();
                    resources.Add(new ResourceAmount {ResourceId = "food", Amount = _value});
                    p.Effect = () => new ChangeImprovementProductivity("field_grain", resources);
                }

                if (_bonus == BonusPopulation) {
                    // The modifier is added when this configuration lambda runs, not by the
                    // effect; the effect is an empty CompoundEffect.
                    Global.AddWorkersFoodDiscountModifier(10f);
                    p.Effect = () => new CompoundEffect();
                }

                p.AddTimingRule(new DefaultExpiredOnAssign());
            })
            .TriggeredAbility(p => {
                p.Condition = (cell) => cell.FindTask("field_grain") == null;
                p.Effect = () => new RemoveTaskEffect("field_grain_upgrade", (ctx, task) =>
                {
                    if (_bonus == BonusPopulation) {
                        // Takes back exactly the 10 added on trigger; changing one amount without
                        // the other leaves a lasting shift in the discount.
                        Global.RemoveWorkersFoodDiscountModifier(10f);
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
