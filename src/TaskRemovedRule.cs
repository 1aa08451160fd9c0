/*
 * Runs a task's removal effect at most once per rule instance, and only when the configured
 * condition holds for the cell; the condition defaults to always true.
 */
using System;

public class TaskRemovedRule : IEffectSource
{
    private bool _removed;
    private readonly Parameters _p;

    private CellTask _task;
    private string _cellId;

    public TaskRemovedRule(Parameters p)
    {
        _p = p;
    }

    public CellContext Cell
    {
        get { return GameContext.Current.GetCell(_cellId); }
        set { _cellId = value == null ? null : value.ID; }
    }

    public CellTask Task
    {
        get { return _task; }
    }
    
    public string Name { get { return ToString(); } }

    public void Initialize(CellTask task, CellContext cell)
    {
        _task = task;
        Cell = cell;
    }

    public void Removed()
    {
        if (_removed)
            return;

        // A failed condition leaves _removed unset, so a later call can still fire the effect; the
        // flag is set before resolving.
        if (!_p.Condition(Cell))
            return;

        _removed = true;

        var effect = _p.Effect();
        effect.Initialize(new EffectParameters
        {
            Source = this
        });
        effect.Resolve();
    }

    public class Parameters
    {
        public Func<CellContext, bool> Condition = _ => true;
        public Effect.Create Effect;
    }
}
