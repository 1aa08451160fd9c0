/// <summary>
/// Defines the endless sand-covered region task, which needs no worker. Its ability starts a
/// SandRegionClearingTaskTemplate task whose Complexity is BasicDuration plus the cell's
/// ThreatLevel, the same number the ability text shows. For example, a cell at threat 2 needs 4 + 2
/// = 6.
/// </summary>
public class SandRegionTaskTemplate : TaskTemplateSource
{
    public static readonly string TaskName = "task_egypt_sand_name";
    /// <summary>
    /// ResourceDebuff is used here only in the description text.
    /// </summary>
    public static readonly int ResourceDebuff = 20;

    public override TaskTemplate CreateTemplate()
    {
        return Template.Name(TaskName)
            .Text(LocalizationManager.Get("task_egypt_sand_text", ResourceDebuff))
            .WithParameters(p =>
            {
                p.Endless = true;
                p.CancelableWhenEmpty = false;
                p.TaskIconId = "icon_sand";
                p.TaskBackgroundId = "work_red";
            })
            .AssignRule(p =>
            {
                p.WorkerRequired = false;
            })
            .ActivatedAbility(p =>
            {
                p.Name = "ability_sand_region_remove";
                p.DynamicText = source => LocalizationManager.Get("ability_sand_region_remove_text", SandRegionClearingTaskTemplate.BasicDuration + source.Cell.ThreatLevel);
                p.Effect = () =>
                {
                    return new ActionOnResolveEffect(cell =>
                    {
                        TaskTemplate.CreateTaskFrom<SandRegionClearingTaskTemplate>(cell, task => {
                            // The value is worked out again when the ability resolves, so a threat
                            // change after the text was shown changes the duration.
                            task.Complexity = SandRegionClearingTaskTemplate.BasicDuration + cell.ThreatLevel;
                        });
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
