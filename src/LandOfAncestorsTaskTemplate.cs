/// <summary>
/// Defines an endless passive task that needs no worker and whose text shows the cell society's
/// cult name together with the value 50. When the task is cancelled, its cancel effect runs
/// SocietyController.Instance.RemoveSociety on resolve. The template holds no fields, so GetState
/// saves only the source itself and SetState restores nothing.
/// </summary>
public class LandOfAncestorsTaskTemplate : TaskTemplateSource
{
	public LandOfAncestorsTaskTemplate()
	{
	}

	public override TaskTemplate CreateTemplate()
	{
		return Template.Name("task_land_of_ancestors_name").DynamicText((CellTaskContext ctx, CellContext cell) => LocalizationManager.Get("task_land_of_ancestors_ai_text", cell.SocietyContext.GetCultName(false, CultNameContext.Map), 50f)).AssignRule((TaskAssignRule.Parameters p) =>
		{
			p.WorkerRequired = false;
		}).WithParameters((TaskParameters p) =>
		{
			p.Endless = true;
			p.PassiveEffect = true;
			p.TaskIconId = "icon_forefather";
			p.TaskBackgroundId = "work_purple";
		})
			.CancelRule((TaskCancelRule.Parameters p) =>
			{
				p.Effect = () => new ActionOnResolveEffect(SocietyController.Instance.RemoveSociety);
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
