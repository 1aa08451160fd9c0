/// <summary>
/// Builds an endless, worker-free penalty task with two triggered abilities. The first applies a
/// resource modifier across improvement groups when the task is assigned. The second checks every
/// turn whether the civil war is over and then removes the task.
/// </summary>
public class SeparatismTaskTemplate : TaskTemplateSource
{
	private const float ProductuonDebuff = 30;

	public SeparatismTaskTemplate()
	{
	}

	public override TaskTemplate CreateTemplate()
	{
		return Template
			.Name("task_separatism_name")
			.Text(LocalizationManager.Get("trial_civil_war_separatism_task", ProductuonDebuff))
			.WithParameters(p =>
			{
				p.CancelableWhenEmpty = false;
				p.Endless = true;
				p.TaskIconId = "icon_fist";
				p.TaskBackgroundId = "work_red";
			})
			.AssignRule(p =>
			{
				p.WorkerRequired = false;
			})
			.TriggeredAbility(p =>
			{
				// The text uses ProductuonDebuff (30) while the modifier uses the literal 0.7;
				// changing one does not change the other.
				p.Effect = () => new ChangeModifierModifiersEffect("task_separatism_name", ChangeModifierModifiersEffect.AllResources(0.7f), ChangeModifierModifiersEffect.AllImprovements(
				new string[] { "cells", "dues", "tribute", "trading" }));
				p.TimingRules.Add(new DefaultExpiredOnAssign());
			})
			.TriggeredAbility(p =>
			{
				p.Effect = () => new RemoveTaskEffect("task_separatism_name");
				// Either the "CivilWarSkipped" global flag or the end of "CivilWarTrial" is enough
				// to remove the task.
				p.Condition = ctx => GameContext.Current.Events["Globals"].Get<bool>("CivilWarSkipped") || GameContext.Current.Events["CivilWarTrial"].IsEnd;
				p.TimingRules.Add(new DefaultExpiredEveryTurn());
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
