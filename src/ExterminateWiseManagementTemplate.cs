	/// <summary>
	/// Mirrors the wild-cereals exterminate template for culture. It is a no-worker task of
	/// complexity 1 with no saved state. Its text shows the cell's culture productivity plus 0.2
	/// times half the complexity of "task_wise_management_name"; for example, 2.0 with complexity 6
	/// gives 2.0 + 0.2 × 3 = 2.6. Its ability builds a OneTimeBonusEffect of 0.2 for "culture" tied
	/// to that task.
	/// </summary>
	public class ExterminateWiseManagementTemplate : TaskTemplateSource
	{
	    public override TaskTemplate CreateTemplate()
	    {
	        return Template
				.Name("task_exterminate_wise_management_name")
				.DynamicText(
					(ctx, cell) =>
							LocalizationManager.Get("task_exterminate_wise_management_text",
													cell.CellResources["culture"].Productivity 
													+ 0.2f * (cell.FindTask("task_wise_management_name").Complexity/2)
						)
				)
				.Complexity(1)
				.AssignRule(p => p.WorkerRequired = false)
				.WithParameters(p => 
								{
								 	p.CancelableWhenEmpty = true;
									p.TaskIconId = "icon_ankh";
									p.TaskBackgroundId = "work_green";
								})
				.TriggeredAbility(
							p => {
									p.Text = "Даёт +0.2 food в ход на рабочего.";
									p.Effect = () => new OneTimeBonusEffect(0.2f,
																			new string[] {"culture"},
																			"task_wise_management_name",false, true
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
