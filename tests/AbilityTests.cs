/*
 * Checks cell-task abilities directly, without the UI: each test starts a game through TestGame
 * and works on its start cell. Tests build tasks from templates or by hand, then call CanActivate
 * and Activate, or read the globals event, to see what an ability changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class AbilityTests
{
    static CellContext StartedGameCell() => TestGame.Start().City.Cells[Global.StartCell];

    [Fact]
    public void FireFightingStartsAnExtinguishTaskAndIsRefusedWhileItRuns()
    {
        var cell = StartedGameCell();
        TaskTemplate.CreateTaskFrom<FireTaskTemplate>(cell);
        // Single throws unless the fire task offers exactly one ability of that name, so a missing
        // or doubled ability fails the test here.
        var fight = cell.FindTask(FireTaskTemplate.TaskName).ActivatedAbilities.Single(a => a.Name == "ability_fire_fight_name");

        Assert.True(fight.CanActivate());
        fight.Activate();
        Assert.NotNull(cell.FindTask("task_extinguish_fire_name"));
        Assert.False(fight.CanActivate());
    }

    [Fact]
    public void TriggeredAbilityFiresOnlyInThePhaseItsTimingRuleNames()
    {
        var cell = StartedGameCell();
        List<TaskTimingPhase> Fired(TaskTimingRule rule)
        {
            var fired = new List<TaskTimingPhase>();
            // The effect adds whatever this captured variable holds when it runs. The loop below
            // assigns it inside the CanActivate call, so each recorded entry is the phase that let
            // the ability fire.
            var phase = TaskTimingPhase.OnTurn;
            var p = new TriggeredAbilityParameters { Effect = () => new ActionOnResolveEffect((CellContext c) => fired.Add(phase)) };
            // With no rule the ability keeps its default timing, which the last assertion expects
            // to fire in OnCompleted alone.
            if (rule != null)
                p.AddTimingRule(rule);
            var ability = new TriggeredAbility(p);
            ability.Initialize(cell, new CellTask());
            foreach (TaskTimingPhase ph in Enum.GetValues(typeof(TaskTimingPhase)))
                if (ability.CanActivate(phase = ph))
                    ability.Activate();
            return fired;
        }

        Assert.Equal(new[] { TaskTimingPhase.OnSourceChanged }, Fired(new DefaultExpiredOnSourceChanged()));
        Assert.Equal(new[] { TaskTimingPhase.OnAssign }, Fired(new DefaultExpiredOnAssign()));
        Assert.Equal(new[] { TaskTimingPhase.OnCompleted }, Fired(null));
    }

    // The workshop's cost upgrade lowers the improvements' costs by 5% once: a load rebuilds its task and leaves
    // the saved discount as it is.
    [Fact]
    public void WorkshopCostUpgradeDiscountsOnceAcrossALoad()
    {
        var cell = StartedGameCell();
        cell.AddTask(new CellTask { Name = "workshop", Complexity = 1 }); // the upgrade lasts while its workshop stands
        float Discount() => GameContext.Current.Events["globals"].Get<float>("ImprovementCostDiscount");
        var discount = Discount();
        TaskTemplate.CreateTaskFrom(new WorkshopUpgradesTaskTemplate(WorkshopUpgradesTaskTemplate.BonusCost, 0), cell);
        // The precision of 4 compares to four decimal places: a discount of 1 before must read
        // 0.95 after.
        Assert.Equal(discount * 0.95f, Discount(), 4);
        // RestoreCellTasks stands for a load here. Had the rebuilt upgrade task applied its bonus
        // again, a start of 1 would read 0.9025 instead of 0.95.
        GameContext.Current.RestoreCellTasks();
        Assert.Equal(discount * 0.95f, Discount(), 4);
    }
}
