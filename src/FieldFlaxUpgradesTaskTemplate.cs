/*
 * Builds an endless, worker-free flax field upgrade that raises the field's output of either
 * production or luxury. The constructor picks the amount from the worker food cost, using a rate
 * that depends on the bonus. The first triggered ability adds that amount to the field_flax
 * improvement on assign. The second removes the task once the cell has no field_flax task. Key and
 * amount are saved and restored as they are, so they are not recomputed on load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FieldFlaxUpgradesTaskTemplate : TaskTemplateSource {
    public static readonly string BonusLuxury = "luxury";
    public static readonly string BonusProduction = "production";
    private static readonly Dictionary<string, string[]> _bonuses = new Dictionary<string, string[]> {
        {BonusProduction, new[] {"icon_hammer", "ability_field_flax_upgrade_production_tooltip", "1"}},
        {BonusLuxury, new[] {"icon_luxury", "ability_field_flax_upgrade_luxury_tooltip", "0.5"}},
    };
    private string _bonus;
    private float _value;

    public FieldFlaxUpgradesTaskTemplate(string bonus, float workerFoodCost) {
        _bonus = bonus;
        // Any key other than production takes the luxury rate. Production uses 0.1 of the cost and
        // luxury uses 0.05; each is rounded by MathUtility.UnsignedToFloor with 10 and clamped to
        // at least 0.1.
        _value = _bonus == BonusProduction ? GetProductionValue(workerFoodCost) : GetLuxuryValue(workerFoodCost);
    }

    public static float GetProductionValue(float cost) {
        return Mathf.Max(0.1f, MathUtility.UnsignedToFloor(0.1f * cost, 10));
    }

    public static float GetLuxuryValue(float cost) {
        return Mathf.Max(0.1f, MathUtility.UnsignedToFloor(0.05f * cost, 10));
    }

    public override TaskTemplate CreateTemplate() {
        return Template.Name("field_flax_upgrade")
            .DynamicText((task, cell) => {
                // Both bonuses display the computed amount, formatted with at most one decimal.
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
                var resources = new List<ResourceAmount>();

                if (_bonus == BonusProduction) {
                    resources.Add(new ResourceAmount {ResourceId = "production", Amount = _value});
                }

                if (_bonus == BonusLuxury) {
                    resources.Add(new ResourceAmount { ResourceId = "luxury", Amount = _value });
                }

                // The list holds one entry for either known key and stays empty for any other key.
                p.Effect = () => new ChangeImprovementProductivity("field_flax", resources);
                p.AddTimingRule(new DefaultExpiredOnAssign());
            })
            .TriggeredAbility(p => {
                p.Condition = (cell) => cell.FindTask("field_flax") == null;
                // No callback is passed, because this upgrade only changes productivity and adds
                // no global modifier that would need undoing.
                p.Effect = () => new RemoveTaskEffect("field_flax_upgrade");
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
