/// <summary>
/// Defines an endless task that needs no worker, cannot be cancelled when empty, and shows Debuff's
/// value 75 in its text. On assignment its first ability runs an empty CompoundEffect. Every turn
/// the second ability removes the task when the cell has no society or its society is no longer
/// Independent. The template keeps no state to save or restore.
/// </summary>
public class RuleWanderTask : TaskTemplateSource
{
	public const string TaskName = "task_rule_wander_name";

	public const int Debuff = 75;

	public override TaskTemplate CreateTemplate()
	{
		return Template.Name("task_rule_wander_name").Text(LocalizationManager.Get("task_rule_wander_text", 75)).AssignRule((TaskAssignRule.Parameters p) =>
		{
			p.WorkerRequired = false;
		})
			.WithParameters((TaskParameters p) =>
			{
				p.CancelableWhenEmpty = false;
				p.Endless = true;
				p.TaskIconId = "icon_ankh_red";
				p.TaskBackgroundId = "work_purple";
			})
			.TriggeredAbility((TriggeredAbilityParameters p) =>
			{
				p.Effect = () => new CompoundEffect();
				p.TimingRules.Add(new DefaultExpiredOnAssign());
			})
			.TriggeredAbility((TriggeredAbilityParameters p) =>
			{
				p.Effect = () => new RemoveTaskEffect("task_rule_wander_name", null, true, string.Empty, string.Empty, "menu_gray", false);
				p.Condition = (CellContext cell) => !cell.HasSociety || GameContext.Current.Societies[cell.SocietyId].ControlType != SocietyControlType.Independent;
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
