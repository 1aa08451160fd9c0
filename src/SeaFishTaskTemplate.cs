/// <summary>
/// Defines an endless, workerless sea-fish task whose description shows BasicAmount. Its triggered
/// ability resolves a CompoundEffect created with no sub-effects. Unlike the improvement group, it
/// adds no timing rule.
/// </summary>
public class SeaFishTaskTemplate : TaskTemplateSource
{
    public static readonly string TaskName = "task_egypt_sea_fish_name";
    public static readonly int BasicAmount = 5;

    public override TaskTemplate CreateTemplate()
    {
        return Template.Name(TaskName)
            .Text(LocalizationManager.Get("task_egypt_sea_fish_text", BasicAmount))
            .WithParameters(p =>
            {
                p.Endless = true;
                p.CancelableWhenEmpty = false;
                p.TaskIconId = "icon_fish";
                p.TaskBackgroundId = "work_green";
            })
            .AssignRule(p =>
            {
                p.WorkerRequired = false;
            })
            .TriggeredAbility(p =>
            {
                p.Effect = () =>
                {
                    return new CompoundEffect();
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
