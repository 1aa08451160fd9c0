/*
 * Defines a passive task that needs no worker and, when triggered, raises every resource yield on
 * a city cell through a modifier registered under the task's name for the "cells" target. The
 * template is built with one fluent chain. The task keeps no per-instance data, so its saved state
 * holds only the source itself and SetState has nothing to restore.
 */
using System.Linq;
using UnityEngine;

public class HapiTaskTemplate : TaskTemplateSource
{
    public static readonly string TaskName = "task_hapi_present_name";
    /// <summary>
    /// Fraction added on top of normal output: the effect multiplies by 1 + 0.4 = 1.4, and the text
    /// shows 0.4 * 100 = 40.
    /// </summary>
    public static readonly float Bonus = 0.4f;

    public override TaskTemplate CreateTemplate()
    {
        return Template
            .Name(TaskName)
            .DynamicText((ctx, cell) =>
                LocalizationManager.Get("task_hapi_present_name_text",
                    Bonus * 100,
                    Global.GetTurnsLeftString(ctx)))
            .Complexity(3)
            .AssignRule(p =>
            {
                p.WorkerRequired = false;
            })
            .WithParameters(p =>
            {
                p.CancelableWhenEmpty = false;
                p.PassiveEffect = true;
                p.TaskIconId = "icon_offering";
                p.TaskBackgroundId = "work_green";
            })
            .TriggeredAbility(p =>
            {
                p.Effect = () => new ActionOnResolveEffect(cell =>
                {
                    // Cells outside a city get nothing; the effect returns before any modifier is
                    // built.
                    if (!cell.CityCell) return;

                    var name = TaskName;
                    var hapiHolidayBonus = new ChangeModifierModifiersEffect(name, ChangeModifierModifiersEffect.AllResources(1 + Bonus), new []{"cells"}.ToList());

                    hapiHolidayBonus.Initialize(new EffectParameters()
                    {
                        Source = new Events.CellSource()
                        {
                            Cell = cell
                        }
                    });
                    hapiHolidayBonus.Resolve();
                });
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
