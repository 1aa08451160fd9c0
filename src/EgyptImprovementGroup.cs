/// <summary>
/// Defines an endless, workerless task with empty text. Its triggered ability uses the every-turn
/// timing rule and resolves a CompoundEffect that is created here with no sub-effects.
/// </summary>
public class EgyptImprovementGroup : TaskTemplateSource
{
    public static readonly string TaskName = "task_egypt_improvement_group_name";

    public override TaskTemplate CreateTemplate()
    {
        return Template.Name(TaskName)
            .Text(string.Empty)
            .WithParameters(p =>
            {
                p.Endless = true;
                p.CancelableWhenEmpty = false;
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
                // This is the same timing rule that the per-turn rolls in the well repair and
                // pearl diving tasks use.
                p.AddTimingRule(new DefaultExpiredEveryTurn());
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
