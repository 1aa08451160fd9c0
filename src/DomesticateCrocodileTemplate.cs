/// <summary>
/// Defines a one-shot task that acts on assignment if at least one worker is on it. In one compound
/// effect it adds 20 culture, sets the Domesticated characteristic of "task_crocodile_name" to 100
/// and removes itself. An assignment with no workers does nothing. It has no fields, so its saved
/// state carries nothing and SetState is empty.
/// </summary>
public class DomesticateCrocodileTemplate : TaskTemplateSource
{
    public override TaskTemplate CreateTemplate()
    {
        return Template.Name("task_crocodile_domesticate_name")
               .WithParameters(p => {
                       p.TaskEffect = true;
                       p.CancelableWhenEmpty = true;
                       p.TaskIconId = "icon_ankh";
                       p.TaskBackgroundId = "work_brown";
                       p.WorkerAnimationId = "work_man_worshiping";
                   })
               .AssignRule(p => p.WorkerRequired = false)
               .TriggeredAbility(p =>
               {
                   p.Condition = context => context.WorkersCount > 0;
                   p.Effect = () => new CompoundEffect(new AddResourceEffect(20f, "culture", true)
                                                      , new ChangeCharacteristicEffect(CharacteristicType.Domesticated, "task_crocodile_name", 100f)
                                                      , new RemoveTaskEffect("task_crocodile_domesticate_name"));
                   p.AddTimingRule(new DefaultExpiredOnAssign());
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
