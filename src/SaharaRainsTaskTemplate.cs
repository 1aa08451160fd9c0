/*
 * Defines a passive, worker-free task that boosts food on cells by a multiplier built from the
 * buff passed to the constructor. The triggered ability registers the modifier under the task's
 * name for the "cells" target. The buff is the only state saved and restored, so a reloaded task
 * rebuilds the same multiplier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SaharaRainsTaskTemplate : TaskTemplateSource
{
    private float _buff;

    public SaharaRainsTaskTemplate(float buff)
    {
        _buff = buff;
    }

    public override TaskTemplate CreateTemplate()
    {
        return Template
            .Name("task_saharaRains_name")
            .DynamicText((task, cell) => 
                LocalizationManager.Get("task_sahara_rains_tooltip", _buff * 100, task.Complexity - task.Progress)
            )
            .AssignRule(p =>
            {
                p.WorkerRequired = false;
            })
            .WithParameters(p =>
            {
                p.CancelableWhenEmpty = false;
                p.PassiveEffect = true;
                p.TaskIconId = "icon_spike";
                p.TaskBackgroundId = "work_green";
            })
            .TriggeredAbility(p =>
            {
                p.Effect = () => 
                {
                    var key  = "task_saharaRains_name";
                    var data = new Dictionary<string, TaskPriceModifiers>
                    {
                        { "food", new TaskPriceModifiers() { MultiplyModifier = 1f + Math.Abs(_buff) } },
                    };

                    return new ChangeModifierModifiersEffect(key, data, new []{"cells"}.ToList());
                };
                p.AddTimingRule(new DefaultExpiredOnAssign());
            });
    }

    public override TaskTemplateSourceState GetState()
    {
        return new TaskTemplateSourceState(this)
        {
            Variables =
            {
                [nameof(_buff)] = _buff
            }
        };
    }

    public override void SetState(TaskTemplateSourceState state)
    {
        _buff = Convert.ToSingle(state.Variables[nameof(_buff)]);
    }
}
