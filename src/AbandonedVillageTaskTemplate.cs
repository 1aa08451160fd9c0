/// <summary>
/// Builds the template for an endless, worker-free abandoned-village task. Its single activated
/// ability runs an exterminate effect keyed to the task's name. GetState wraps only this source and
/// SetState ignores its input, so nothing else is saved or restored.
/// </summary>
public class AbandonedVillageTaskTemplate : TaskTemplateSource
{
	public static readonly int BasicExploreDuration = 3;

	public AbandonedVillageTaskTemplate()
	{
	}

	public override TaskTemplate CreateTemplate()
	{
		return Template
			.Name("task_abandonedvillage_name")
			.DynamicText((ctx, cell) => LocalizationManager.Get("task_abandonedvillage_text"))
			.AssignRule(p =>
			{
				p.WorkerRequired = false;
			})
			.WithParameters(p =>
			{
				p.Endless = true;
				p.CancelableWhenEmpty = false;
				p.CancelableByImprovement = true;
				p.TaskIconId = "icon_hut";
				p.TaskBackgroundId = "work_green";
			})
			.ActivatedAbility(p =>
			{
				p.Name = "ability_exterminate_abandonedvillage_name";
				p.DynamicText = context =>
				{
					var stopProduction = LocalizationManager.Get("tooltip_stop_production_text");
					// The base duration is 3. Outside a city cell the stop-production note is
					// dropped and the cell's threat is added, so a ThreatLevel of 2 shows 3 + 2 =
					// 5; in a city cell it stays 3.
					var duration = BasicExploreDuration;
					if (!context.Cell.CityCell)
					{
						stopProduction = string.Empty;
						duration += context.Cell.ThreatLevel;
					}

					return LocalizationManager.Get("task_exterminate_abandonedvillage_text", 8, duration) + stopProduction;
				};
				p.Effect = () => new ExterminateTaskEffect("task_abandonedvillage_name");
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
