/*
 * Builds an endless, worker-free task that runs SelectUpgradesEffect for one improvement on a
 * cell. The worker food cost is read from the current game context once, in the constructor. It is
 * saved together with the improvement id and upgrade name, so a loaded task passes on the same
 * cost. The effect runs on assign, and again on a source change while this task has no activated
 * abilities. A third ability removes the task once the cell no longer holds the improvement's
 * task.
 */
using System;

public class SelectImprovementUpgradeTaskTemplate : TaskTemplateSource {
    public static readonly string TaskName = "task_select_improvement_upgrade_name";
    private string _upgradeName;
    private string _improvementId;
    private float _workerFoodCost;

    public SelectImprovementUpgradeTaskTemplate(string improvementId, string upgradeName) {
        _improvementId = improvementId;
        _upgradeName = upgradeName;
        _workerFoodCost = GameContext.Current.WorkerFoodCost;
    }

    public override TaskTemplate CreateTemplate() {
        return Template.Name(TaskName)
            .DynamicText((task, cell) => {
                // The upgrade name is itself a localization key and is resolved before it is
                // placed in the tooltip.
                return LocalizationManager.Get("select_improvement_upgrade_tooltip", LocalizationManager.Get(_upgradeName));
            })
            .AssignRule(p => {
                p.WorkerRequired = false;
            })
            .WithParameters(p => {
                p.CancelableWhenEmpty = false;
                p.Endless = true;
                p.TaskIconId = "icon_selection";
                p.TaskBackgroundId = "work_green";
            })
            .TriggeredAbility(p => {
                p.Text = "Add upgrades for improvement";
                p.Effect = () => new SelectUpgradesEffect(_improvementId, _workerFoodCost);
                p.AddTimingRule(new DefaultExpiredOnAssign());
            })
            .TriggeredAbility(p => {
                p.Condition = (cell) => {
                    var task = cell.FindTask(TaskName);
                    // The selection reruns only while this task is present and has no activated
                    // abilities.
                    return task != null && task.ActivatedAbilities.Count == 0;
                };
                p.Effect = () => new SelectUpgradesEffect(_improvementId, _workerFoodCost);
                p.AddTimingRule(new DefaultExpiredOnSourceChanged());
            })
            .TriggeredAbility(p => {
                p.Condition = (cell) => {
                    // The jewellery workshop's task on the cell is named workshop, which is also
                    // the name the jewellery upgrade template looks up; other ids are looked up
                    // unchanged.
                    var improvementName = _improvementId == "jewellery_workshop"
                        ? "workshop"
                        : _improvementId;
                    return cell.FindTask(improvementName) == null;
                };
                // This literal is the same string as TaskName, so the effect removes this
                // selection task.
                p.Effect = () => new RemoveTaskEffect("task_select_improvement_upgrade_name");
                p.AddTimingRule(new DefaultExpiredOnSourceChanged());
            });
    }

    public override TaskTemplateSourceState GetState() {
        return new TaskTemplateSourceState(this) {
            Variables = {
                ["_upgradeName"] = _upgradeName,
                ["_improvementId"] = _improvementId,
                ["_workerFoodCost"] = _workerFoodCost
            }
        };
    }

    public override void SetState(TaskTemplateSourceState state) {
        _upgradeName = (string)state.Variables["_upgradeName"];
        _improvementId = (string)state.Variables["_improvementId"];
        _workerFoodCost = Convert.ToSingle(state.Variables["_workerFoodCost"]);
    }
}
