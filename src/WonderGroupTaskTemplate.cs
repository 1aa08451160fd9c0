/*
 * Builds a stateless template with a constant name. It needs no worker, never ends, cannot be
 * cancelled when empty, is flagged as a passive effect and carries one triggered ability whose
 * effect is an empty CompoundEffect. Since the class holds no fields, GetState saves only the
 * source itself and SetState has nothing to restore.
 */
using Events;
using UnityEngine;


public class WonderGroupTaskTemplate : TaskTemplateSource
{
    public const string TaskName = "task_wonder_group_name";

    public WonderGroupTaskTemplate()
    {
    }

    public override TaskTemplate CreateTemplate()
    {
        return Template.Name(TaskName)
            .Text(LocalizationManager.Get("task_wonder_group_text"))
            .AssignRule(delegate (TaskAssignRule.Parameters p)
                {
                    p.WorkerRequired = false;
                })
            .WithParameters(delegate (TaskParameters p)
                {
                    p.CancelableWhenEmpty = false;
                    p.Endless = true;
                    p.PassiveEffect = true;
                    p.TaskIconId = "icon_pyramids";
                    p.TaskBackgroundId = "work_green";
                })
            .TriggeredAbility(delegate (TriggeredAbilityParameters p)
                {
                    p.Text = string.Empty;
                    // The empty compound effect gives the triggered ability nothing to resolve.
                    p.Effect = () => new CompoundEffect();
                })
        ;
    }

    public override TaskTemplateSourceState GetState()
    {
        return new TaskTemplateSourceState(this) 
        {
        };
    }


    public override void SetState(TaskTemplateSourceState state)
    {
    }
}
