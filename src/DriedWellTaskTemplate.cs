/// <summary>
/// Defines the endless dried-well penalty task, which needs no worker and cannot be cancelled just
/// for being empty. Its only ability starts a DriedWellFixingTaskTemplate task on the same cell,
/// and the well stays until that repair succeeds and cancels it.
/// </summary>
public class DriedWellTaskTemplate : TaskTemplateSource
{
    public static readonly string TaskName = "task_egypt_dried_well_name";
    /// <summary>
    /// Debuff is used here only in the description text.
    /// </summary>
    public static readonly int Debuff = 30;

    public override TaskTemplate CreateTemplate()
    {
        return Template.Name(TaskName)
            .Text(LocalizationManager.Get("task_egypt_dried_well_text", Debuff))
            .WithParameters(p =>
            {
                p.Endless = true;
                p.CancelableWhenEmpty = false;
                p.TaskIconId = "icon_ouring";
                p.TaskBackgroundId = "work_red";
            })
            .AssignRule(p =>
            {
                p.WorkerRequired = false;
            })
            .ActivatedAbility(p =>
            {
                p.Name = "ability_dried_well_fix";
                // Shows the repair chance at progress 0, which is BasicChance minus the cell's
                // ThreatLevel, capped at 100.
                p.DynamicText = source => LocalizationManager.Get("ability_dried_well_fix_text", DriedWellFixingTaskTemplate.GetEffectText(source.Cell));
                p.Effect = () =>
                {
                    return new ActionOnResolveEffect(cell =>
                    {
                        TaskTemplate.CreateTaskFrom<DriedWellFixingTaskTemplate>(cell);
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
