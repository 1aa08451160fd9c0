/*
 * Runs a finite extension task of Duration (8) steps that needs no worker. While it is assigned,
 * it locks the cell's resources and changes the cost of all improvements, and its removal rule
 * undoes both. Its other triggered ability adds FlatPlaceTaskTemplate.PopulationModifier to the
 * cell's FlatPlaceModifier and notifies the player. FlatPlaceTaskTemplate's extend ability creates
 * this task.
 */
using System;
using UnityEngine;

public class FlatPlaceExtendingTaskTemplate : TaskTemplateSource
{
    public static readonly string TaskName =  "task_flat_place_extend_name";
    public static readonly int  Duration = 8;
    
    public override TaskTemplate CreateTemplate()
    {
        return
            Template.Name(TaskName)
                .DynamicText((task, cell) => LocalizationManager.Get("task_flat_place_extend_text", task.Complexity - task.Progress))
                .Complexity(Duration)
                .WithParameters(p =>
                {
                    p.CancelableWhenEmpty = true;
                    p.TaskIconId = "icon_axe";
                    p.TaskBackgroundId = "work_gold";
                    p.WorkerAnimationId = "work_man_clearance";
                })
                .AssignRule(p=>p.WorkerRequired = false)
                .TriggeredAbility(p =>
                {
                    p.Effect = () => new ActionOnResolveEffect(cell =>
                    {
                            // Adds to the current value instead of overwriting it. With the base
                            // 25 this gives 50, which hides the extend ability in
                            // FlatPlaceTaskTemplate.
                            cell.FlatPlaceModifier += FlatPlaceTaskTemplate.PopulationModifier;
                            UserInterfaceProvider.AddNotification(cell, "icon_ka", "menu_green", string.Empty,
                                LocalizationManager.Get("task_flat_place_extend_completed"));
                    });
                })
                .RemovedRule(p => p.Effect = () => new CompoundEffect(new UnlockCellResourcesEffect(), new ChangeAllImprovementsCostEffect(1f, 1f)))
                .TriggeredAbility(p =>
                {
                    p.Text = "Отключаем работу ресурсов";
                    p.Effect =
                        () => new CompoundEffect(new LockCellResourcesEffect(), new ChangeAllImprovementsCostEffect(0f, 1f));
                    p.AddTimingRule(new DefaultExpiredOnAssign());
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
