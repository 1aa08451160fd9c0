/// <summary>
/// Defines a complexity-1 locust task whose ability applies ExterminateLocustEffect and whose
/// tooltip compares its worker count with twice the cell's capacity.
/// </summary>
public class ExterminateLocustTemplate : TaskTemplateSource
{
    public override TaskTemplate CreateTemplate()
    {
        return Template.Name("task_exterminate_locust_name")
               .DynamicText((ctx, cell) => LocalizationManager.Get("task_exterminate_locust_text", 
                   cell.WorkersCount, 
                   cell.Capacity * 2,
                   (float)cell.WorkersCount / (cell.Capacity * 2) * 100f)
               )
               .Complexity(1)
               .AssignRule(p => p.WorkerRequired = false)
               .WithParameters(p =>
               {
                   p.TaskEffect = true;
                   p.CancelableWhenEmpty = true;
                   p.CancelableWhenEmpty = true;
                   p.TaskIconId = "icon_fly";
                   p.TaskBackgroundId = "work_gold";
               })
               .TriggeredAbility(p =>
               {
                   p.Text = "Даёт +0.2 food в ход на рабочего.";
                   p.Effect = () => new ExterminateLocustEffect();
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
