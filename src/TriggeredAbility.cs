using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// An ability a task fires by itself in the phases its timing rules name; one without timing rules
/// fires when the task is completed. It is the source of its effect, and the targets are chosen
/// when it fires.
/// </summary>
public class TriggeredAbility : IEffectSource
{
    private readonly TriggeredAbilityParameters _p;

    private CellTask _task;
    private string _cellId;

    public TriggeredAbility(TriggeredAbilityParameters p)
    {
        _p = p;
    }

    public CellContext Cell
    {
        get { return GameContext.Current.GetCell(_cellId); }
    }

    public CellTask Task
    {
        get { return _task; }
    }

    public string Name { get { return _p.Name; } }

    public void Initialize(CellContext cell, CellTask task)
    {
        _task = task;
        _cellId = cell.ID;
        _p.TargetSelector.Initialize(cell);
    }

    /// <summary>
    /// The timing rules are asked before the condition, so a condition with side effects (a chance
    /// roll) only runs in a phase where the ability is due. DefaultExpiredEveryTurn counts a true
    /// answer as used.
    /// </summary>
    public bool CanActivate(TaskTimingPhase phase)
    {
        var due = phase == TaskTimingPhase.OnCompleted
            ? _p.TimingRules.Count == 0
            : _p.TimingRules.Any(r => phase == TaskTimingPhase.OnTurn ? r.ExpiredEveryTurn
                : phase == TaskTimingPhase.OnAssign ? r.ExpiredOnAssign : r.ExpiredOnSourceChanged);
        return due && _p.Condition(Cell);
    }

    public void Activate()
    {
        CreateEffect().Resolve();
    }

    /// <summary>
    /// After a load the effect only restores its state instead of being applied again.
    /// </summary>
    public void Restore()
    {
        CreateEffect().RestoreEffect();
    }

    private Effect CreateEffect()
    {
        var effect = _p.Effect();
        effect.Initialize(new EffectParameters
        {
            Source = this,
            Targets = _p.TargetSelector.GenerateTargets().ToList()
        });
        return effect;
    }
}

public class TriggeredAbilityParameters
{
    public string Name;
    public string Text;
    public Func<CellContext, bool> Condition = _ => true;
    public Effect.Create Effect;
    public List<TaskTimingRule> TimingRules = new List<TaskTimingRule>();
    public TargetSelector TargetSelector = new TargetSelector();

    public void AddTimingRule(TaskTimingRule rule)
    {
        TimingRules.Add(rule);
    }
}
