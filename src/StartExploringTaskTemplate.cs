/*
 * Defines a workerless exploration task whose triggered ability applies ExploreEffect and whose
 * final event id is ExploreManager. It can only be assigned to an unexplored cell whose active
 * task does not already end in ExploreManager, so a second exploration cannot start while one is
 * running.
 */
using System;

public class StartExploringTaskTemplate : TaskTemplateSource
{
	public override TaskTemplate CreateTemplate()
	{
		// Shows the remaining steps, e.g. complexity 5 with progress 2 shows 3.
		return Template.Name("task_start_explore_name").DynamicText((CellTaskContext ctx, CellContext cell) => LocalizationManager.Get("ability_explore_inprogress_text", new object[]
		{
			ctx.Complexity - ctx.Progress
		})).AssignRule(delegate(TaskAssignRule.Parameters p)
		{
			p.WorkerRequired = false;
			p.Condition = ((CellTask task, CellContext cell) => !cell.IsExplored && (cell.ActiveTask == null || cell.ActiveTask.FinalEventId != "ExploreManager"));
		}).WithParameters(delegate(TaskParameters p)
		{
			p.CancelableWhenEmpty = false;
			p.FinalEventId = "ExploreManager";
			p.TaskIconId = "icon_wedjat_blue";
			p.TaskBackgroundId = "work_gold";
			p.WorkerAnimationId = "work_man_exploring";
		}).TriggeredAbility(delegate(TriggeredAbilityParameters p)
		{
			p.Effect = (() => new ExploreEffect());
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
