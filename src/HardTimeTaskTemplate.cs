/*
 * Defines an endless passive task that needs no worker. Its triggered ability builds a
 * CompoundEffect with no child effects, and no fields are saved or restored with its state.
 */
using UnityEngine;

public class HardTimeTaskTemplate : TaskTemplateSource
{
    public static string TaskName = "task_hard_time_name";

    public override TaskTemplate CreateTemplate()
    {

        return Template
            .Name(TaskName)
            .Text(LocalizationManager.Get("task_hard_time_name"))
            .AssignRule(p =>
            {
                p.WorkerRequired = false;
            })
            .WithParameters(p =>
            {
                p.Endless = true;
                p.CancelableWhenEmpty = false;
                p.PassiveEffect = true;
                p.TaskIconId = "icon_epidemic_2";
                p.TaskBackgroundId = "work_red";
            })
            .TriggeredAbility(p =>
            {
                p.Effect = () =>
                {
                    var compoundEffect = new CompoundEffect
                    (
                        
                    );
                    return compoundEffect;
                };
                p.AddTimingRule(new DefaultExpiredOnAssign());
            });
    }

    public override TaskTemplateSourceState GetState()
    {
        return new TaskTemplateSourceState(this);
    }

    public override void SetState(TaskTemplateSourceState state)
    {
    }
}
