/// <summary>
/// Defines a complexity-1 task tied to the good-clay task on the same cell. Its ability grants a
/// one-time 0.2 production bonus linked to that task.
/// </summary>
public class ExterminateGoodClayTaskTemplate : TaskTemplateSource
{
    public override TaskTemplate CreateTemplate()
    {
        return Template.Name("task_exterminate_goodclay_name")
            .DynamicText((ctx, cell) => LocalizationManager.Get("task_exterminate_goodclay_text", cell.CellResources["production"].Productivity + 0.2f * (cell.FindTask("task_goodclay_name").Complexity / 2)))
            .Complexity(1)
            .AssignRule(p => p.WorkerRequired = false)
            .WithParameters(p =>
            {
                p.CancelableWhenEmpty = true;
                p.TaskIconId = "icon_bricks";
                p.TaskBackgroundId = "work_red";
            })
            .TriggeredAbility(p =>
            {
                p.Text = "Даёт +0.2 food в ход на рабочего.";
                p.Effect = () => new OneTimeBonusEffect(0.2f, new string[] { "production" }, "task_goodclay_name", false, true);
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
