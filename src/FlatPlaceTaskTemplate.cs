/*
 * Runs a permanent flat-place task that sets the cell's FlatPlaceModifier to PopulationModifier on
 * assignment and shows that value in its text. Its extend ability starts a
 * FlatPlaceExtendingTaskTemplate task, which adds PopulationModifier again. The task keeps no
 * state of its own.
 */
using UnityEngine;

public class FlatPlaceTaskTemplate : TaskTemplateSource
{
    public static readonly string TaskName =  "task_flat_place_name";
    /// <summary>
    /// Base flat-place value, also the step the extension task adds and the visibility limit for
    /// extending.
    /// </summary>
    public static readonly int PopulationModifier = 25;
    public override TaskTemplate CreateTemplate()
    {
        return
            Template.Name(TaskName)
                .DynamicText(
                    (task, cell) =>
                        $"{LocalizationManager.Get("task_flat_place_text", LocalizationManager.Get("task_flat_place_effect", cell.FlatPlaceModifier))}")
                    .WithParameters(
                        p =>
                        {
                            p.Endless = true;
                            p.CancelableWhenEmpty = false;
                            p.TaskIconId = "icon_ka";
                            p.TaskBackgroundId = "work_green";
                        })
                    .AssignRule(p => { p.WorkerRequired = false; })
                    .TriggeredAbility(p =>
                    {
                        // Assigns rather than adds, so re-assigning resets the cell to 25.
                        p.Effect = () => new ActionOnResolveEffect(cell => {cell.FlatPlaceModifier = PopulationModifier;});
                        p.AddTimingRule(new DefaultExpiredOnAssign());
                    })
                    .ActivatedAbility(p =>
                    {
                        p.Name = "ability_flat_place_extend";
                        p.DynamicText = source => $"{LocalizationManager.Get("ability_flat_place_extend_text", LocalizationManager.Get("task_flat_place_effect", PopulationModifier), FlatPlaceExtendingTaskTemplate.Duration)}";
                        // Shown only while the modifier is at most 25. After one extension (50)
                        // the ability disappears.
                        p.VisibleCondition = cell=>cell.FlatPlaceModifier <= PopulationModifier;
                        // Extending creates the separate extension task on the same cell.
                        p.Effect = () => new ActionOnResolveEffect(cell => TaskTemplate.CreateTaskFrom<FlatPlaceExtendingTaskTemplate>(cell));
                    })
                ;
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
