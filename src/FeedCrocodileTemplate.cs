/// <summary>
/// Defines an endless, no-worker task with no saved state. Its one ability fires on assign, but
/// only when the task has workers and the shared food stock is at least 10. It then subtracts 10
/// food, applies ChangeCharacteristicEffect with CityBinded and 100 to "task_crocodile_name", and
/// removes itself. If either condition fails, nothing happens and the task stays in place.
/// </summary>
public class FeedCrocodileTemplate : TaskTemplateSource
{
	  public override TaskTemplate CreateTemplate ()
	  {
    return Template
			.Name ("feed_crocodile_domesticate_name")
			.WithParameters (p =>
			{
				p.TaskEffect = true;
				p.Endless = true;
				p.CancelableWhenEmpty = true;
				p.TaskIconId = "icon_ankh";
				p.TaskBackgroundId = "work_brown";
				p.WorkerAnimationId = "work_man_worshiping";
			})
			.AssignRule (p => p.WorkerRequired = false)
			.TriggeredAbility (p =>
			{
				p.Condition = context => context.WorkersCount > 0 && GameContext.Current.ResourcesContext["food"].Count >= 10;
				p.Effect = () => new CompoundEffect(
          new AddResourceEffect(-10, "food")
          , new ChangeCharacteristicEffect (CharacteristicType.CityBinded, "task_crocodile_name", 100f, false)
					, new RemoveTaskEffect("feed_crocodile_domesticate_name"));
				p.AddTimingRule (new DefaultExpiredOnAssign ());
			});
	  }

	  public override TaskTemplateSourceState GetState ()
	  {
	    return new TaskTemplateSourceState (this);
	  }

	  public override void SetState (TaskTemplateSourceState state)
	  {
	  }
}
