using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class AbilityTests
{
    // Needs a started game (GameController.Awake builds GameContext.Current from the game data).
    static CellContext StartedGameCell()
    {
        GameModelProvider.InstantiateNewGame();
        new GameObject("GameController").AddComponent<GameController>();
        return GameContext.Current.City.Cells.Values.First();
    }

    [Fact]
    public void FireFightingStartsAnExtinguishTaskAndIsRefusedWhileItRuns()
    {
        var cell = StartedGameCell();
        var fire = new FireTaskTemplate().CreateTemplate().Create(null);
        var fight = fire.ActivatedAbilities.Single(a => a.Name == "ability_fire_fight_name");
        fight.Initialize(cell, fire);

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
            var phase = TaskTimingPhase.OnTurn;
            var p = new TriggeredAbilityParameters { Effect = () => new ActionOnResolveEffect((CellContext c) => fired.Add(phase)) };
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
}
