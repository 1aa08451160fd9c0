/// <summary>
/// Defines the clearing task that SandRegionTaskTemplate starts, with Complexity set to
/// BasicDuration plus the cell's ThreatLevel. While it is present it locks the cell's resources,
/// and its text counts down Complexity minus Progress. Its final triggered ability cancels the sand
/// task with a notification. Removing the clearing task unlocks the resources.
/// </summary>
public class SandRegionClearingTaskTemplate : TaskTemplateSource
{
    public static readonly string TaskName = "task_egypt_sand_clearing_name";
    /// <summary>
    /// SandRegionTaskTemplate reads this value to size the task.
    /// </summary>
    public static readonly int BasicDuration = 4;

    public override TaskTemplate CreateTemplate()
    {
        return Template.Name(TaskName)
            .DynamicText((task, cell) => LocalizationManager.Get("task_egypt_sand_clearing_text", task.Complexity - task.Progress))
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
                p.WorkerRequired = false;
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
                // Locking on assign pairs with the RemovedRule unlock, so the resources stay off
                // from assignment until removal.
                p.AddTimingRule(new DefaultExpiredOnAssign());
            })
            .TriggeredAbility(p =>
            {
                p.Effect = () =>
                {
                    return new ActionOnResolveEffect(cell =>
                    {
                        // This effect cancels only the sand region task; it does not cancel the
                        // clearing task itself.
                        var task = cell.FindTask(SandRegionTaskTemplate.TaskName);
                        UserInterfaceProvider.AddNotification(cell, "icon_sand", "menu_green", string.Empty, LocalizationManager.Get("task_sand_cleared"), 1, true);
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
