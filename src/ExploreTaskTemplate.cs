/*
 * Builds the exploration task for an unexplored cell. Its length is the complexity given to the
 * constructor, which is also the only value saved and restored. The text switches from the plain
 * explore prompt to a count of remaining work once workers are on the cell, and the single
 * triggered ability runs ExploreEffect. The task cannot be cancelled when empty.
 */
using System;

public class ExploreTaskTemplate : TaskTemplateSource
{
    public static readonly string TaskName = "task_explore";

    private int _complexity;

    public ExploreTaskTemplate(int complexity)
    {
        _complexity = complexity;
    }

    public override TaskTemplate CreateTemplate()
    {
        return Template.Name(TaskName)
            .DynamicText((ctx, cell) =>
            {
                // With no workers the plain explore text is shown. Otherwise it shows the work
                // left, Complexity minus Progress: complexity 6 with progress 2 shows 4.
                var cellInfo = cell.WorkersCount == 0
                    ? LocalizationManager.Get("task_explore_text")
                    : LocalizationManager.Get("ability_explore_inprogress_text",ctx.Complexity - ctx.Progress);

                return cellInfo;
            })
            .AssignRule(p =>
            {
                p.WorkerRequired = true;
                // Can be assigned only to unexplored cells whose active task is not already an explore
                // (final event "ExploreManager").
                p.Condition = (task, cell) => !cell.IsExplored && (cell.ActiveTask == null || cell.ActiveTask.FinalEventId != "ExploreManager");
            })
            .Complexity(_complexity)
            .WithParameters(p =>
            {
                p.CancelableWhenEmpty = false;
                p.FinalEventId = "ExploreManager";
                p.TaskIconId = "icon_wedjat_blue";
                p.TaskBackgroundId = "work_green";
                p.WorkerAnimationId = "work_man_exploring";
            })
            .TriggeredAbility(p =>
            {
                p.Effect = () => new ExploreEffect();
            });
    }

    public override TaskTemplateSourceState GetState()
    {
        return new TaskTemplateSourceState(this)
            { Variables = { ["_complexity"] = _complexity } };
    }

    public override void SetState(TaskTemplateSourceState state)
    {
        // Convert.ToInt32 accepts any convertible numeric type, so the saved value does not have
        // to come back boxed as an int.
        _complexity = Convert.ToInt32(state.Variables["_complexity"]);
    }
}
