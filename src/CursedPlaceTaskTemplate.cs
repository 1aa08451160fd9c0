/*
 * Runs a permanent cursed-place task on a cell that cuts all resources by 40% and may start one
 * random bad event per turn. The chance of a bad event is rolled once into a field, shown in the
 * task text and kept across save and load by GetState and SetState. When the roll succeeds,
 * RunBadEvent tries four event starters in random order and stops at the first that starts one.
 * The clear ability ends the task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class CursedPlaceTaskTemplate : TaskTemplateSource
{
    public const int TaskDuration = 4;

    /// <summary>
    /// Percentage cut shown in the task text; it matches the 0.6 multiplier used by the first
    /// triggered ability.
    /// </summary>
    private const int Debuf = 40;
    /// <summary>
    /// Zero means not rolled yet; once set, it is saved and restored through GetState and SetState.
    /// </summary>
    private float _badEventProbablity;

    /// <summary>
    /// Rolls the chance in [0.02, 0.06) on first read, for example 0.04, which the text shows as 4.
    /// A saved value of zero is re-rolled on the next read.
    /// </summary>
    private float GetBadEventProbablity
    {
        get
        {
            if (Mathf.Approximately(_badEventProbablity, 0))
            {
                _badEventProbablity = Random.Range(0.02f, 0.06f);
            }

            return _badEventProbablity;
        }
    }

    public override TaskTemplate CreateTemplate()
    {
        return Template.Name("task_cursedplace_name")
            .DynamicText((ctx, cell) => LocalizationManager.Get("task_cursedplace_text", Debuf, GetBadEventProbablity * 100))
            .AssignRule(p => { p.WorkerRequired = false; })
            .WithParameters(p =>
            {
                p.Endless = true;
                p.CancelableWhenEmpty = false;
                p.CancelableByImprovement = false;

                p.TaskIconId = "Icon_poor_land";
                p.TaskBackgroundId = "work_red";
            })
            .TriggeredAbility(p =>
            {
                p.Text = "Даёт -40% всем ресурсам";
                p.Effect = () =>
                {
                    // 0.6 equals 1 - Debuf/100, so every resource on the cell drops by 40%.
                    var modifier = ChangeModifierModifiersEffect.AllResources(0.6f);
                    return new CompoundEffect(new ChangeModifierModifiersEffect("task_cursedplace_name", modifier, ChangeModifierModifiersEffect.AllImprovements(new[] { "cells" })));
                };
                p.AddTimingRule(new DefaultExpiredOnAssign());
            })
            .TriggeredAbility(p =>
            {
                p.Text = "Кидает плохое событие каждый ход с вероятностью Х";
                // Fires only on an explored cell with no society, when a random value in [0, 1]
                // falls below the rolled chance.
                p.Condition = ctx => ctx.IsExplored && !ctx.HasSociety && Random.value < GetBadEventProbablity;
                p.Effect = () => new ActionOnResolveEffect(RunBadEvent);
                p.AddTimingRule(new DefaultExpiredEveryTurn());
            })
            .ActivatedAbility(p =>
            {
                p.Name = "ability_clear_cursedplace_name";
                // The clear text shows TaskDuration and then the stop-production tooltip.
                p.DynamicText = context => $"{LocalizationManager.Get("task_exterminate_cursedplace_text", TaskDuration)}{LocalizationManager.Get("tooltip_stop_production_text")}";
                p.Effect = () => new ExterminateTaskEffect("task_cursedplace_name");
            })
            ;
    }

    private void RunBadEvent(CellContext cell)
    {
        // Once the cell's clearing task has full progress, no bad event starts.
        var holySpot = cell.FindTask("task_clear_cursedplace_name");
        if (holySpot != null && holySpot.Progress == holySpot.Complexity)
            return;

        var factories = new List<Func<CellContext, bool>>
        {
            TryAddEpidemic,
            TryAddFire,
            TryAddDemolish,
            TryAddPredators
        };

        // Random GUID keys shuffle the four starters, so each one has the same chance of being
        // tried first.
        var startingTasks = factories.OrderBy(o => Guid.NewGuid()).ToList();
        foreach (var task in startingTasks)
        {
            // Only the first starter that succeeds sends a notification. If all four fail, nothing
            // happens and no notification is sent.
            if (task(cell))
            {
                UserInterfaceProvider.AddNotification(cell, "Icon_poor_land", "menu_red", string.Empty, LocalizationManager.Get("task_cursedplace_notification"));
                break;
            }
        }
    }

    private bool TryAddEpidemic(CellContext cell)
    {
        // Skipped if the cell already has a disease task or has no improvement.
        if (cell.HasTask("task_disease_name") || !cell.HasAnyImprovement) return false;

        var epidemic = GameContext.Current.Events["RandomEpidemic"] as Events.RandomEpidemic;
        // An epidemic that is already running is not started again.
        if (epidemic.IsRun) return false;

        epidemic.StartedByCursedPlace(cell);
        GameContext.Current.RunEvent("RandomEpidemic");
        return true;
    }

    private bool TryAddFire(CellContext cell)
    {
        // Fails only when the cell has no improvement and its land type is neither of the two
        // listed ones, so thicket or wildgrove cells can burn without buildings.
        if (!cell.HasAnyImprovement &&
            cell.CellLandType.ID != "e_thicket" &&
            cell.CellLandType.ID != "e_wildgrove")
            return false;

        var @event = GameContext.Current.Events["RandomFire"] as Events.RandomFire;

        // The cell is handed to the event before CanWeStart is asked.
        @event.StartedByCursedLand(cell);
        if (!@event.CanWeStart() || cell.HasTask("task_fire_name"))
            return false;

        @event.StartedByCursedLand(cell);
        GameContext.Current.RunEvent("RandomFire");

        return true;
    }

    private bool TryAddDemolish(CellContext cell)
    {
        var improvement = cell.GetLastImprovement();
        // Needs a last improvement, no wonder task, and no ruined task already made for that
        // improvement, whose id is the improvement id plus "_ruined".
        if (improvement == null || cell.GetWonderTask() != null || cell.HasTask(GameContext.Current.Improvements[improvement.Name].Id + "_ruined"))
            return false;

        // The event reads which improvement to ruin from this variable, so it must be set before
        // RunEvent.
        GameContext.Current.Events["RandomFireRuinsCreated"].Set("ImprovementName", improvement.Name);
        GameContext.Current.RunEvent("RandomFireRuinsCreated", cell);
        return true;
    }

    private bool TryAddPredators(CellContext cell)
    {
        // A river cell never falls through to lions or hyenas. It gets a hippo on roughly half the
        // rolls when none is present, otherwise a crocodile if absent, otherwise nothing.
        if (cell.CellLandscape.ID == "h_river")
        {
            if (!cell.HasTask("task_hippo_name") && Random.value > 0.5f)
            {
			    GameContext.Current.RunEvent("RandomHippo", cell);
                return true;
            }

            if (!cell.HasTask("task_crocodile_name"))
            {
				GameContext.Current.RunEvent("RandomCrocodileAttack", cell);
                return true;
            }
            return false;
        }

        if (!cell.HasTask("task_lion_name"))
        {
            // Lions appear only on these four landscapes. A hills cell that already has lions
            // moves on to hyenas.
            if (cell.CellLandscape.ID == "h_highlands" ||
                cell.CellLandscape.ID == "h_wadi" ||
                cell.CellLandscape.ID == "h_floodplain"||
                cell.CellLandscape.ID == "h_hills")
            {
	            GameContext.Current.RunEvent("RandomLionsAttacks", cell);
                return true;
            }
        }

        if (!cell.HasTask("task_hyenas_name"))
        {
	        GameContext.Current.RunEvent("RandomHyenas", cell);
            return true;
        }

        return false;
    }


    public override TaskTemplateSourceState GetState()
    {
        // Saves the rolled chance so a reloaded game keeps the same per-turn odds.
        return new TaskTemplateSourceState(this)
        {
            Variables =
            {
                ["_badEventProbablity"] = _badEventProbablity
            }
        };
    }

    public override void SetState(TaskTemplateSourceState state)
    {
        _badEventProbablity = Convert.ToSingle(state.Variables["_badEventProbablity"]);
    }
}
