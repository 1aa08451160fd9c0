/// <summary>
/// Runs a task's cancel effect. After Initialize stores the task and the cell's ID, each Cancel
/// creates a fresh effect from the configured factory, passes this rule as its source and resolves
/// it. No condition is checked, and the factory has no default.
/// </summary>
public class TaskCancelRule : IEffectSource
{
    private readonly Parameters _p;

    private CellTask _task;
    private string _cellId;

    public TaskCancelRule(Parameters p)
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

    public void Cancel()
    {
        var effect = _p.Effect();
        effect.Initialize(new EffectParameters
        {
            Source = this
        });
        effect.Resolve();
    }

    public class Parameters
    {
        public Effect.Create Effect;
    }
}
