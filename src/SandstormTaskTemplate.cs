/*
 * Defines a passive, worker-free task that cuts food and production on cells by a flat amount set
 * in the constructor. The triggered ability registers an additive modifier under the task's name
 * for the "cells" target. The debuff is saved and restored, so the same penalty is rebuilt after
 * loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SandstormTaskTemplate : TaskTemplateSource
{
    private float _debuff;

    public SandstormTaskTemplate(float debuff)
    {
        _debuff = debuff;
    }

    public override TaskTemplate CreateTemplate()
    {
        return Template
            .Name("task_sandstorm_name")
            .DynamicText((task, cell) => LocalizationManager.Get(
                "task_sandstorm_text", _debuff.ToString("0.#"),  task.Complexity - task.Progress)
            )
            .WithParameters(p =>
            {
                p.CancelableWhenEmpty = false;
                p.PassiveEffect = true;
                p.TaskIconId = "icon_set_animal";
                p.TaskBackgroundId = "work_red";
            })
            .AssignRule(p =>
            {
                p.WorkerRequired = false;
            })
            .TriggeredAbility(p =>
            {
                p.Effect = () => 
                {
                    var key  = "task_sandstorm_name";
                    var data = new Dictionary<string, TaskPriceModifiers>
                    {
                        { "food",       new TaskPriceModifiers() { AddModifier = -Math.Abs(_debuff) } },
                        { "production", new TaskPriceModifiers() { AddModifier = -Math.Abs(_debuff) } },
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
                [nameof(_debuff)] = _debuff
            }
        };
    }

    public override void SetState(TaskTemplateSourceState state)
    {
        // Convert.ToSingle accepts whatever numeric type the saved value holds after loading, so
        // the debuff survives a save round trip.
        _debuff = Convert.ToSingle(state.Variables[nameof(_debuff)]);
    }
}
