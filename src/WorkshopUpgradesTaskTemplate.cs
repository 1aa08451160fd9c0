/*
 * Defines an endless, workerless upgrade on a workshop cell with one of two bonuses: extra
 * production for the workshop improvement, or a global improvement cost discount. The first
 * triggered ability applies the bonus. The second removes the upgrade once the cell has no
 * workshop task, taking the cost discount back. The bonus kind and production value are saved and
 * restored.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorkshopUpgradesTaskTemplate : TaskTemplateSource
{
    public static readonly string BonusCost = "cost";
    public static readonly string BonusProduction = "production";

    /// <summary>
    /// Each entry holds an icon id, a tooltip key and a display amount; the "5" is only text for
    /// the cost bonus. _bonus must be one of these keys, or the dictionary lookups throw
    /// KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<string, string[]> _bonuses = new Dictionary<string, string[]>
    {
        {BonusProduction, new []{"icon_hammer", "ability_workshop_upgrade_production_tooltip", "1"}},
        {BonusCost, new[] {"icon_building", "ability_workshop_upgrade_cost_tooltip", "5"}}
    };

    private string _bonus;

    /// <summary>
    /// Used only by the production bonus; the cost bonus ignores it.
    /// </summary>
    private float _value;

    public WorkshopUpgradesTaskTemplate(string bonus, float workerFoodCost)
    {
        _bonus = bonus;
        _value = GetBonusValue(workerFoodCost);
    }

    public static float GetBonusValue(float cost)
    {
        // Never below 0.1, so a zero or very low worker food cost still yields a 0.1 bonus.
        return Mathf.Max(0.1f, MathUtility.UnsignedToFloor(0.1f * cost, 10));
    }

    public override TaskTemplate CreateTemplate()
    {
        return Template.Name("workshop_upgrade").DynamicText((task, cell) =>
        {
            if (_bonus == BonusProduction)
            {
                // Production shows the computed value to one decimal, while the cost text shows
                // the fixed table amount.
                return LocalizationManager.Get(_bonuses[_bonus][1], _value.ToString("0.#"));
            }

            return LocalizationManager.Get(_bonuses[_bonus][1], _bonuses[_bonus][2]);
        }).AssignRule(p =>
        {
            p.WorkerRequired = false;
        }).WithParameters(p =>
        {
            p.CancelableWhenEmpty = false;
            p.Endless = true;
            p.TaskIconId = _bonuses[_bonus][0];
            p.TaskBackgroundId = "work_green";
        }).TriggeredAbility(p =>
        {
            // The list is built once when the template is created and captured by the effect's
            // closure.
            var resources = new List<ResourceAmount>();
            if (_bonus == BonusProduction)
            {
                resources.Add(new ResourceAmount { ResourceId = "production", Amount = _value });
                p.Effect = () => new ChangeImprovementProductivity("workshop", resources);
            }

            if (_bonus == BonusCost)
            {
                // The discount is applied when this ability triggers, and the second ability
                // removes the same 5 when the workshop task leaves the cell; both amounts must
                // stay equal or the global discount drifts. On load the effect is only restored,
                // so the discount already saved in the global modifier is not added again.
                p.Effect = () => new ActionOnResolveEffect(() => Global.AddImprovementCostDiscountModifier(5f));
            }

            p.AddTimingRule(new DefaultExpiredOnAssign());
        }).TriggeredAbility(p =>
        {
            // Ends the upgrade when the workshop task is gone from the cell, and the callback
            // takes back the cost discount for the cost kind.
            p.Condition = cell => cell.FindTask("workshop") == null;
            p.Effect = () => new RemoveTaskEffect(
                "workshop_upgrade",
                (context, taskContext) =>
                {
                    if (_bonus == BonusCost)
                    {
                        Global.RemoveImprovementCostDiscountModifier(5f);
                    }
                });

            p.AddTimingRule(new DefaultExpiredOnSourceChanged());
        });
    }

    public override TaskTemplateSourceState GetState()
    {
        var state = new TaskTemplateSourceState(this);
        state.Variables["_bonus"] = _bonus;
        state.Variables["_value"] = _value;
        return state;
    }

    public override void SetState(TaskTemplateSourceState state)
    {
        _bonus = (string) state.Variables["_bonus"];
        _value = System.Convert.ToSingle(state.Variables["_value"]);
    }
}
