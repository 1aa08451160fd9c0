/*
 * Defines the pearl diving task that PearlsTaskTemplate starts. It needs no worker, but every turn
 * a roll against ChanceToKillWorker may kill the cell's worker. A kill notifies the player,
 * removes the worker from the cell, raises the cell's killed event and tells the game context.
 * GetEffectText formats the bonus and the risk for both this task's text and the ability that
 * creates it.
 */
using System;
using UnityEngine;

public class PearlsUpgradeTaskTemplate : TaskTemplateSource
{
    public static readonly string TaskName = "task_egypt_pearls_upgrade_name";
    public static readonly int BonusAmount = 3;
    /// <summary>
    /// This field is not readonly, so it can change at run time. The template's Text is formatted
    /// once in CreateTemplate and keeps the value from that moment.
    /// </summary>
    public static int ChanceToKillWorker = 2;

    public override TaskTemplate CreateTemplate()
    {
        return Template.Name(TaskName)
            .Text(LocalizationManager.Get("task_egypt_pearls_upgrade_text", GetEffectText()))
            .WithParameters(p =>
            {
                p.TaskEffect = true;
                p.CancelableWhenEmpty = true;
                p.Endless = true;
                p.TaskIconId = "icon_wedjat_blue";
                p.TaskBackgroundId = "work_gold";
                p.WorkerAnimationId = "work_man_fishing";
                p.WorkerBackgroundId = "district_river";
            })
            .AssignRule(p =>
            {
                p.WorkerRequired = false;
            })
            .TriggeredAbility(p =>
            {
                // With a value of 2, a roll of 1 or 2 out of 1 to 100 kills the worker, which is
                // 2% per turn.
                p.Condition = cell => ChanceToKillWorker >= UnityEngine.Random.Range(1, 101);
                p.Effect = () =>
                {
                    return new ActionOnResolveEffect(cell =>
                    {
                        UserInterfaceProvider.AddNotification(cell, "icon_pearl", "menu_red", string.Empty, LocalizationManager.Get("task_egypt_pearls_upgrade_killed"), 1, true);
                        // The worker is removed from the cell before the killed event and the
                        // game-wide kill are reported.
                        cell.RemoveWorker();
                        cell.InvokeKilled();
                        GameContext.Current.KillWorker();
                    });
                };
                p.AddTimingRule(new DefaultExpiredEveryTurn());
            });
    }

    public static string GetEffectText()
    {
        return LocalizationManager.Get("task_egypt_pearls_upgrade_effect", BonusAmount, ChanceToKillWorker);
    }

    public override TaskTemplateSourceState GetState()
    {
        return new TaskTemplateSourceState(this);
    }

    public override void SetState(TaskTemplateSourceState state)
    {
    }
}
