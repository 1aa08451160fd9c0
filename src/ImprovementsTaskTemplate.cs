/*
 * Builds the endless, worker-free task that lists what can be built on a cell, assignable on any
 * landscape except river and wadi. On each source change it reruns UpdateImprovementAbilities. Its
 * text describes the land and then either names the builds on offer or says why there are none. It
 * has no state to save.
 */
using System.Linq;
using UnityEngine;

public class ImprovementsTaskTemplate : TaskTemplateSource
{
    public const string TaskName = "task_improvements_name";

    public ImprovementsTaskTemplate()
    {
    }

    public override TaskTemplate CreateTemplate()
    {
        return Template.Name(TaskName)
            .DynamicText((task, cell) =>
            {
                var descriptor = string.Empty;
                var land = cell.CellLandType;
                var name = LocalizationManager.Get(land.Name);
                var description = LocalizationManager.Get(land.Description);
                var active = cell.AssignedTasks.Where(x => x.IsImprovement || x.IsWonder).ToArray();
                // The status is 0 when any activated ability of this task can be activated and
                // shown. Otherwise it is 2 when every improvement or wonder on the cell is a
                // wonder, which includes a cell with none, and 1 when at least one regular
                // improvement is present.
                var descStatus = task.ActivatedAbilities.Any(x => x.CanActivate() && x.CanShow())
                    ? 0
                    : active.All(x => x.IsWonder) ? 2 : 1;
                var bonusText = cell.GetBonusTextForLand();

                if (descStatus != 0)
                {
                    descriptor = LocalizationManager.Get(descStatus == 1
                        ? "task_improvements_nothing_to_build_text"
                        : "task_improvements_nothing_to_build_or_demolish_text");
                    return LocalizationManager.Get("task_improvements_land_text", name, description, descriptor,
                        bonusText);
                }

                // Lists only cell abilities from this task's model that can activate, as localized
                // names joined by ", ".
                var options = cell.ActivatedAbilities.Where(x => x.Task.ModelID == task.ModelID() && x.CanActivate())
                    .Select(x => LocalizationManager.Get(x.Name)).ToArray();
                descriptor = LocalizationManager.Get("task_improvements_text", string.Join(", ", options));
                return LocalizationManager.Get("task_improvements_land_text", name, description, descriptor,
                    bonusText);
            })
            .AssignRule(p =>
            {
                p.WorkerRequired = false;
                p.Condition = (task, cell) => cell.CellLandscape.ID != "h_river" && cell.CellLandscape.ID != "h_wadi";
            })
            .WithParameters(p =>
            {
                p.CancelableWhenEmpty = false;
                p.Endless = true;
                p.TaskIconId = "icon_building";
                p.TaskBackgroundId = "work_green";
            })
            .TriggeredAbility(p =>
            {
                p.Text = "Check all possible improvements on cell";
                p.Effect = () => new UpdateImprovementAbilities();
                p.AddTimingRule(new DefaultExpiredOnSourceChanged());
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
