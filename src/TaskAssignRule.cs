/*
 * Decides whether a task may be assigned to a cell and runs the assignment effect. Initialize must
 * come first to set the task and the cell. CanAssign checks the configured condition. Assign sets
 * the worker flag and resolves a fresh effect with this rule as its source. AfterAssign or Restore
 * then handle the task's assign-time triggered abilities.
 */
using System;

public class TaskAssignRule : IEffectSource
{
    private readonly Parameters _p;

    private CellTask _task;
    private string _cellId;

    public TaskAssignRule(Parameters p)
    {
        _p = p;
    }

    public CellContext Cell
    {
        // Only the cell ID is stored; each read looks the cell up again in the current game
        // context.
        get { return GameContext.Current.GetCell(_cellId); }
        set { _cellId = value == null ? null : value.ID; }
    }

    public CellTask Task
    {
        get { return _task; }
    }

    public string Name { get { return ToString(); } }

    public bool Active
    {
        get;
        set;
    }
    
    public void Initialize(CellTask task, CellContext cell)
    {
        _task = task;
        Cell = cell;
    }

    public bool CanAssign()
    {
        return _p.Condition(_task, Cell);
    }

    public void Assign()
    {
        _task.WorkerRequired = _p.WorkerRequired;

        var effect = _p.Effect();
        effect.Initialize(new EffectParameters
        {
            Source = this
        });
        effect.Resolve();
    }

    public void AfterAssign(CellTaskContext task)
    {
        foreach(var ta in task.TriggeredAbilities)
        {
            if(ta.CanActivate(TaskTimingPhase.OnAssign))
                ta.Activate();
        }

        // Productivity is refreshed after the abilities fire, so it includes their changes;
        // Restore skips this step.
        Cell.UpdateProductivity();
        Cell.NotifySubscribers();
    }

    public void Restore(CellTaskContext task)
    {
        foreach(var ta in task.TriggeredAbilities)
        {
            if(ta.CanActivate(TaskTimingPhase.OnAssign))
                ta.Restore();
        }

    }
    
    public class Parameters
    {
        public bool WorkerRequired;
        public Effect.Create Effect;

        public Func<CellTask, CellContext, bool> Condition;
    }
}
