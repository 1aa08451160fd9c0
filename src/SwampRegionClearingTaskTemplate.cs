/// <summary>
/// Defines the swamp clearing task, which requires a worker. While it is present it locks the
/// cell's resources and shows Complexity minus Progress as the remaining count. Its final triggered
/// ability notifies the player, removes the swamp's population modifier and cancels the swamp task.
/// Removing the clearing task unlocks the resources.
/// </summary>
public class SwampRegionClearingTaskTemplate : TaskTemplateSource
{
    public static readonly string TaskName = "task_egypt_swamp_clearing_name";
    /// <summary>
    /// BasicDuration is not read anywhere in this file.
    /// </summary>
    public static readonly int BasicDuration = 3;

    public override TaskTemplate CreateTemplate()
    {
        return Template.Name(TaskName)
            .DynamicText((task, cell) => LocalizationManager.Get("task_egypt_swamp_clearing_text", task.Complexity - task.Progress))
            .WithParameters(p =>
            {
                p.CancelableWhenEmpty = true;
                p.TaskIconId = "icon_axe";
                p.TaskBackgroundId = "work_gold";
                p.WorkerAnimationId = "work_man_clearance";
                p.WorkerBackgroundId = "district_pasture";
            })
            .AssignRule(p =>
            {
                // Unlike the sand clearing task, this one needs an assigned worker, and assigning
                // it is also when the on-assign lock fires.
                p.WorkerRequired = true;
            })
            .RemovedRule(p =>
            {
                p.Effect = () =>
                {
                    return new UnlockCellResourcesEffect();
                };
            })
            .TriggeredAbility(p =>
            {
                /* Отключаем все ресурсы */
                p.Text = "Отключаем работу ресурсов";
                p.Effect = () =>
                {
                    return new LockCellResourcesEffect();
                };
                p.AddTimingRule(new DefaultExpiredOnAssign());
            })
            .TriggeredAbility(p =>
            {
                p.Effect = () =>
                {
                    return new ActionOnResolveEffect(cell =>
                    {
                        var task = cell.FindTask(SwampRegionTaskTemplate.TaskName);
                        UserInterfaceProvider.AddNotification(cell, "icon_swamp_2", "menu_green", string.Empty, LocalizationManager.Get("improvement_swamp_clear_notification"), 1, true);
                        // The modifier is passed as the negative of
                        // SwampRegionTaskTemplate.PopulationDebuff, and it is removed before the
                        // swamp task is cancelled.
                        cell.RemovePopulationModifier(-SwampRegionTaskTemplate.PopulationDebuff);
                        cell.CancelTask(task);
                    });
                };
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
