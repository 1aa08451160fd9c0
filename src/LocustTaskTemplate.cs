/*
 * Defines a locust task that lands on grassland or half-desert cells without a river. Its
 * triggered ability locks the cell's resources, and its removed rule unlocks them. Players clear
 * it through an activated ability that exterminates tasks carrying the locust name. That ability's
 * text compares the workers on the cell with twice the cell's capacity.
 */
using System;
using System.Linq;
using Events;
using UnityEngine;
using Random = UnityEngine.Random;

public class LocustTaskTemplate : TaskTemplateSource
{
    public override TaskTemplate CreateTemplate()
    {
        return Template.Name("task_locust_name")
            .DynamicText((ctx, cell) =>
            {
                return LocalizationManager.Get("task_locust_text");
            })
            .Complexity(1)
            .AssignRule(p =>
            {
                p.WorkerRequired = false;
                // Assignment is allowed only if the cell holds no locust task yet, so a cell never
                // gets two. The landscape must not be a river, and the land type must be grassland
                // or half-desert.
                p.Condition = (task, cell) =>
                {
                    return
                        !cell.AssignedTasks.Any(y => y.Name == "task_locust_name")
                        && cell.CellLandscape.ID != "h_river"
                        && (
                            cell.CellLandType.ID == "e_grassland"
                            ||
                            cell.CellLandType.ID == "e_halfdesert"
                        );
                };
            })
            .WithParameters(p =>
            {
                p.CancelableWhenEmpty = false;
                p.TaskIconId = "icon_fly";
                p.TaskBackgroundId = "work_red";
            })
            .RemovedRule(p =>
            {
                // Releases the cell resources locked by the triggered ability once the task leaves
                // the cell.
                p.Effect = () => new UnlockCellResourcesEffect();
            })
            .TriggeredAbility(p =>
            {
                p.Text = "Даёт +0.2 food в ход на рабочего.";
                p.Effect = () => new LockCellResourcesEffect();
                p.AddTimingRule(new DefaultExpiredOnAssign());
            })
            .ActivatedAbility(p =>
            {
                p.Name = "ability_icon_fly_name";
                p.DynamicText = context =>
                {
                    var cell = context.Cell;
                    // The float cast avoids integer division: 3 workers on a cell of capacity 5
                    // give 3 / 10 = 0.3, shown as 30.
                    var armyWorkersPart = cell.WorkersCount / (float) (cell.Capacity * 2);
                    return LocalizationManager.Get("task_exterminate_locust_text", cell.WorkersCount,
                        cell.Capacity * 2, (armyWorkersPart * 100).ToString());
                };
                // Targets the task by the same name string used in Name and in the assignment
                // check, so all three must stay in step.
                p.Effect = () => new ExterminateTaskEffect("task_locust_name");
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
