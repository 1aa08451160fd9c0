/// <summary>
/// Defines an endless, red swamp task that stays when empty and whose one ability replaces it with
/// a clearing task. The clearing duration is BasicDuration plus the cell threat level, computed the
/// same way for the tooltip and for the created task.
/// </summary>
public class SwampRegionTaskTemplate : TaskTemplateSource
{
	public static readonly string TaskName = "task_egypt_swamp_name";
	/// <summary>
	/// These numbers are only inserted into the task text; nothing in this class applies them.
	/// </summary>
	public static readonly int ResourceDebuff = 30;
	public static readonly int PopulationDebuff = 20;

	public SwampRegionTaskTemplate()
	{

	}

	public override TaskTemplate CreateTemplate()
	{
		return Template.Name(TaskName)
			.Text(LocalizationManager.Get("task_egypt_swamp_text", ResourceDebuff, PopulationDebuff))
			.WithParameters(p =>
			{
				p.Endless = true;
				p.CancelableWhenEmpty = false;
				p.TaskIconId = "icon_swamp_2";
				p.TaskBackgroundId = "work_red";
			})
			.AssignRule(p => p.WorkerRequired = false)
			.ActivatedAbility(p =>
			{
				p.Name = "ability_swamp_region_remove";
				p.DynamicText = (IEffectSource source) => LocalizationManager.Get("ability_swamp_region_remove_text",
					SwampRegionClearingTaskTemplate.BasicDuration + source.Cell.ThreatLevel);
				p.Effect = () =>
					new ActionOnResolveEffect(cell =>
						TaskTemplate.CreateTaskFrom<SwampRegionClearingTaskTemplate>(cell, task =>
						{
							// For example, a threat level of 3 gives a clearing task of
							// BasicDuration + 3.
							task.Complexity = SwampRegionClearingTaskTemplate.BasicDuration + cell.ThreatLevel;
						}, false));
			});
	}

	public override TaskTemplateSourceState GetState()
	{
		var state = new TaskTemplateSourceState(this);
		return state;
	}

	public override void SetState(TaskTemplateSourceState state)
	{

	}
}
