/*
 * Runs a permanent quagmire task on a cell that cuts all resources on it by 20% from the moment it
 * is assigned, until the clear ability removes it. The task needs no worker and holds no state to
 * save.
 */
using UnityEngine;

public class DeepQuagmireTaskTemplate : TaskTemplateSource
{
    public const int TaskComplexity = 4;
    public const float DebuffValue = 0.2f;

    public override TaskTemplate CreateTemplate()
    {
        return Template.Name("task_deepquagmire_name")
            .DynamicText((ctx, cell) => LocalizationManager.Get("task_deepquagmire_text", Global.GetExpensesAllResources(20)))
            .AssignRule(p => { p.WorkerRequired = false; })
            .WithParameters(p =>
            {
                p.Endless = true;
                p.CancelableWhenEmpty = false;
                p.CancelableByImprovement = false;

                p.TaskIconId = "icon_swamp";
                p.TaskBackgroundId = "work_red";
            })
            .TriggeredAbility(p =>
            {
                p.Text = "Даёт -20% всем ресурсам";
                p.Effect = () =>
                {
                    // 1 - 0.2 = 0.8, so each resource on the cell keeps 80%.
                    var modifier = ChangeModifierModifiersEffect.AllResources(1-0.2f);
                    return new ChangeModifierModifiersEffect("task_deepquagmire_name", modifier, ChangeModifierModifiersEffect.AllImprovements(new[] { "cells" }));
                };
                p.AddTimingRule(new DefaultExpiredOnAssign());
            })
            .ActivatedAbility(p =>
            {
                p.Name = "ability_clear_deepquagmire_name";
                // TaskComplexity is used only as the number shown in the clear text.
                p.DynamicText = context => $"{LocalizationManager.Get("task_clear_deepquagmire_text", TaskComplexity)}{LocalizationManager.Get("tooltip_stop_production_text")}";
                p.Effect = () => new ExterminateTaskEffect("task_deepquagmire_name");
            })
            ;
    }

    public override TaskTemplateSourceState GetState()
    {
        // No fields to save, so the state holds only the source itself.
        return new TaskTemplateSourceState(this);
    }

    public override void SetState(TaskTemplateSourceState state)
    {
    }
}
