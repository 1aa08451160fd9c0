/// <summary>
/// Defines a timed passive task, complexity 10 and needing no worker, that despoils a cell. On
/// assignment it applies a modifier named task_despoile_name to every resource of the cells, dues,
/// tribute and trading improvements, using a multiplier of 1 minus GetProductionDebuff. That debuff
/// is 0.9 when the player did it, which leaves 0.1 and shows 90 in the text, and 0.5 otherwise.
/// _byPlayer is the only saved state.
/// </summary>
public class RaidDespoiledTaskTemplate : TaskTemplateSource
{
	public const int DefaultComplexity = 10;

	private bool _byPlayer;

	public RaidDespoiledTaskTemplate(bool byPlayer)
	{
		_byPlayer = byPlayer;
	}

	public static float GetProductionDebuff(bool byPlayer)
	{
		return byPlayer ? 0.9f : 0.5f;
	}

	public override TaskTemplate CreateTemplate()
	{
		return Template.Name("task_despoile_name").DynamicText((CellTaskContext ctx, CellContext cell) => LocalizationManager.Get("task_despoiled_raid_text", GetProductionDebuff(_byPlayer) * 100f, Global.GetTurnsLeftString(ctx))).Complexity(10)
			.WithParameters((TaskParameters p) =>
			{
				p.CancelableWhenEmpty = false;
				p.Endless = false;
				p.PassiveEffect = true;
				p.TaskIconId = "icon_despoiled";
				p.TaskBackgroundId = "work_red";
			})
			.AssignRule((TaskAssignRule.Parameters p) =>
			{
				p.WorkerRequired = false;
			})
			.TriggeredAbility((TriggeredAbilityParameters p) =>
			{
				p.Effect = () => new ChangeModifierModifiersEffect("task_despoile_name", ChangeModifierModifiersEffect.AllResources(1f - GetProductionDebuff(_byPlayer)), ChangeModifierModifiersEffect.AllImprovements("cells", "dues", "tribute", "trading"));
				p.AddTimingRule(new DefaultExpiredOnAssign());
			});
	}

	public override TaskTemplateSourceState GetState()
	{
		return new TaskTemplateSourceState(this)
		{
			Variables = { { "_byPlayer", _byPlayer } }
		};
	}

	public override void SetState(TaskTemplateSourceState state)
	{
		_byPlayer = System.Convert.ToBoolean(state.Variables["_byPlayer"]);
	}
}
