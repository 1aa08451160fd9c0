/*
 * Defines an endless, workerless task that raises culture on cells and builds through both an
 * added and a multiplied modifier. Unlike the sibling templates, its triggered ability expires on
 * DefaultExpiredOnSourceChanged rather than on assignment, and it has no activated ability.
 */
using Facebook.Unity;
using System;
using System.Collections.Generic;

public class ThothLandTaskTemplate : TaskTemplateSource
{
    public static readonly string TaskName = "task_thoth_land_name";
    public static readonly Int32 CultureBonus = 1;
    public static readonly Int32 CultureModifier = 50;

    public override TaskTemplate CreateTemplate()
    {
        return TaskTemplateSource.Template.Name(TaskName)
            .Text(LocalizationManager.Get("task_thoth_land_text", CultureBonus, CultureModifier))
            .WithParameters(p =>
            {

                p.Endless = true;
                p.CancelableWhenEmpty = false;
                p.TaskIconId = "icon_thoth";
                p.TaskBackgroundId = "work_green";

            })
            .AssignRule(p => p.WorkerRequired = false)
            .TriggeredAbility(p =>
            {

                p.Effect = () => new ChangeModifierModifiersEffect(TaskName, new Dictionary<string, TaskPriceModifiers> {
                    {"culture", new TaskPriceModifiers {AddModifier = CultureBonus / (1 + CultureModifier*0.01f), MultiplyModifier = 1 + CultureModifier*0.01f}},
                }, new List<string> { "cells", "builds" });
                p.AddTimingRule(new DefaultExpiredOnSourceChanged());

            });

    }

    public override TaskTemplateSourceState GetState()
    {
        var state = new TaskTemplateSourceState(this);
        return state;
    }

    public override void SetState(TaskTemplateSourceState state)
    {
    }

}
