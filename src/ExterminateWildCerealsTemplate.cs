/// <summary>
/// Defines a fixed, no-worker task of complexity 1 that keeps no state, so GetState saves only the
/// source and SetState does nothing. Its dynamic text nests a localized food figure inside the main
/// text. That figure is the cell's current food productivity plus 0.2 times half the complexity of
/// the cell's "task_wildcereals_name" task; for example, productivity 1.0 and complexity 4 give 1.0
/// + 0.2 × 2 = 1.4. Its triggered ability builds a OneTimeBonusEffect of 0.2 for "food", tied to
/// that same task.
/// </summary>
public class ExterminateWildCerealsTemplate : TaskTemplateSource
{
    public override TaskTemplate CreateTemplate()
    {
        return Template
			.Name("task_exterminate_wildcereals_name")
			.DynamicText(
				(ctx, cell) =>
						LocalizationManager.Get("task_exterminate_wildcereals_text",
							LocalizationManager.Get("task_onetime_exterminate_food_text", 
													cell.CellResources["food"].Productivity 
													+ 0.2f * (cell.FindTask("task_wildcereals_name").Complexity/2)
													)
							))
			.Complexity(1)
			.AssignRule(p => p.WorkerRequired = false)
			.WithParameters(p => 
							{
							 	p.CancelableWhenEmpty = true;
								p.TaskIconId = "icon_spike";
								p.TaskBackgroundId = "work_red";
							})
			.TriggeredAbility(
						p => {
								p.Text = "Даёт +0.2 food в ход на рабочего.";
								p.Effect = () => new OneTimeBonusEffect(0.2f,
																		new string[] {"food"},
																		"task_wildcereals_name",false, true
																		);
							 }
				);
    }

    public override TaskTemplateSourceState GetState()
    {
        return new TaskTemplateSourceState(this);
    }

    public override void SetState(TaskTemplateSourceState state)
    {

    }
}
