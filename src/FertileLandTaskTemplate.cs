/*
 * Runs a permanent fertile-land task that multiplies food on the cell by 1 + Bonus once it is
 * assigned. The bonus label is built once in the constructor and saved with the task, so the text
 * shown after a load comes from the saved string. The effect instead reads Bonus each time it is
 * created.
 */
using System.Collections.Generic;

public class FertileLandTaskTemplate : TaskTemplateSource
{
    /// <summary>
    /// Static and writable, so changing it affects every instance's effect but not labels that were
    /// already built.
    /// </summary>
    public static float Bonus = 0.5f;
    private string _bonusString;

    public FertileLandTaskTemplate()
    {
        // With Bonus 0.5 this gives "50% <icon=spike/>".
        _bonusString = $"{Bonus * 100}% <icon=spike/>";
    }

    public override TaskTemplate CreateTemplate()
    {
        return
            Template.Name("task_fertileland_name")
                .DynamicText((ctx, cell) => LocalizationManager.Get("task_fertileland_text", _bonusString))
                .AssignRule(p => { p.WorkerRequired = false; })
                .WithParameters(p =>
                {
                    p.Endless = true;
                    p.CancelableWhenEmpty = false;
                    p.CancelableByImprovement = false;

                    p.TaskIconId = "icon_palm";
                    p.TaskBackgroundId = "work_green";
                })
                .CancelRule(p =>
                {
                    p.Effect = () => new SendNotificationEffect(LocalizationManager.Get("task_simple_improvement_canceled_text", LocalizationManager.Get("task_fertileland_name")),
                        "icon_palm", "menu_red");
                })
                .TriggeredAbility(p =>
                {
                    p.Text = "Даёт +0.2 prod в ход на рабочего.";
                    p.Effect = () =>
                    {
                        var name = "task_fertileland_name";
                        // With Bonus 0.5 the food multiplier is 1.5.
                        var productionModifier = new TaskPriceModifiers { MultiplyModifier = 1 + Bonus };
                        var modifier = new Dictionary<string, TaskPriceModifiers> { { "food", productionModifier } };

                        // The food multiplier is applied to improvements in the "cells" scope.
                        return new ChangeModifierModifiersEffect(name, modifier, ChangeModifierModifiersEffect.AllImprovements(new[] { "cells" }));
                    };
                    p.AddTimingRule(new DefaultExpiredOnAssign());
                })
                ;
    }

    public override TaskTemplateSourceState GetState()
    {
        return new TaskTemplateSourceState(this)
        {
            Variables =
            {
                ["_bonusString"] = _bonusString
            }
        };
    }

    public override void SetState(TaskTemplateSourceState state)
    {
        // Replaces the label built in the constructor with the saved one.
        _bonusString = (string) state.Variables["_bonusString"];
    }
}
