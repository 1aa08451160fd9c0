/*
 * Builds the endless repair task that a dried well starts. While it is on a cell, the cell's
 * resources are locked, and each turn a roll decides whether the repair succeeds. The chance
 * starts at BasicChance, drops by the cell's ThreatLevel and rises by ProgressChance per point of
 * progress. GetEffectText shows the same figure and is shared with DriedWellTaskTemplate. On
 * success the player is notified and both this task and the dried well task are cancelled.
 */
using System;
using UnityEngine;

public class DriedWellFixingTaskTemplate : TaskTemplateSource
{
    public static readonly string TaskName = "task_egypt_dried_well_fixing_name";
    public static readonly int BasicChance = 20;
    public static readonly int ProgressChance = 1;

    public override TaskTemplate CreateTemplate()
    {
        return Template.Name(TaskName)
            .DynamicText((task, cell) => LocalizationManager.Get("task_egypt_dried_well_fixing_text", GetEffectText(cell, task.Progress)))
            .WithParameters(p =>
            {
                p.TaskEffect = true;
                p.CancelableWhenEmpty = true;
                p.Endless = true;
                p.TaskIconId = "icon_hoe";
                p.TaskBackgroundId = "work_gold";
                p.WorkerAnimationId = "work_man_exploring";
            })
            .AssignRule(p =>
            {
                p.WorkerRequired = false;
            })
            .RemovedRule(p =>
            {
                // Runs when the task is removed, undoing the lock that is applied on assign.
                p.Effect = () =>
                {
                    return new UnlockCellResourcesEffect();
                };
            })
            .TriggeredAbility(p =>
            {
                /* Отключаем все ресурсы */
                p.Text = "Отключаем работу ресурсов";
                p.Effect = () =>
                {
                    return new LockCellResourcesEffect();
                };
                p.AddTimingRule(new DefaultExpiredOnAssign());
            })
            .TriggeredAbility(p =>
            {
                p.Condition = cell =>
                {
                    var task = cell.FindTask(TaskName);
                    if (task == null)
                        return false;
                    // Example: ThreatLevel 5 and progress 3 give 20 - 5 + 3 = 18. Range(1, 101)
                    // returns 1 to 100, so the check succeeds 18% of the time. A chance at or
                    // below zero never succeeds, and 100 or more always does.
                    int chance = BasicChance - cell.ThreatLevel + (ProgressChance * task.Progress);
                    return chance >= UnityEngine.Random.Range(1, 101);
                };
                p.Effect = () =>
                {
                    return new ActionOnResolveEffect(cell =>
                    {
                        // The dried well is looked up first because its icon is used for the
                        // notification before either task is cancelled.
                        var source = cell.FindTask(DriedWellTaskTemplate.TaskName);
                        UserInterfaceProvider.AddNotification(cell, source.TaskIconId, "menu_green", string.Empty, LocalizationManager.Get("task_egypt_dried_well_fixing_completed"), 1, true);
                        var task = cell.FindTask(TaskName);
                        cell.CancelTask(task);
                        cell.CancelTask(source);
                    });
                };
                p.AddTimingRule(new DefaultExpiredEveryTurn());
            });
    }

    public static string GetEffectText(CellContext cell, int progress = 0)
    {
        // The cap only changes the number shown. The per-turn condition uses the uncapped value,
        // which gives the same outcome because 100 already always succeeds.
        int chance = Mathf.Min(100, BasicChance - cell.ThreatLevel + (ProgressChance * progress));
        return LocalizationManager.Get("ability_dried_well_fix_effect", chance, ProgressChance);
    }

    public override TaskTemplateSourceState GetState()
    {
        // Wraps this source; the class keeps no instance fields to save.
        return new TaskTemplateSourceState(this);
    }

    public override void SetState(TaskTemplateSourceState state)
    {
    }
}
