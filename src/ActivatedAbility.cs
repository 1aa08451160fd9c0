using System;

/// <summary>
/// An ability the player clicks on a task card. It is the source of the effect it runs; like the
/// task rules it keeps only the cell id and looks the cell up on each read.
/// </summary>
public class ActivatedAbility : IEffectSource
{
    private readonly ActivatedAbilityParameters _p;

    private CellTask _task;
    private string _cellId;

    public ActivatedAbility(ActivatedAbilityParameters p)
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

    /// <summary>
    /// Without a DynamicText the fixed Text is shown.
    /// </summary>
    public string DynamicText
    {
        get { return _p.DynamicText == null ? _p.Text : _p.DynamicText(this); }
    }

    public void Initialize(CellContext cell, CellTask task)
    {
        _task = task;
        _cellId = cell.ID;
    }

    public bool CanShow()
    {
        return _p.VisibleCondition(Cell);
    }

    public bool CanActivate()
    {
        return _p.Condition(Cell);
    }

    /// <summary>
    /// Does not check CanActivate; the caller does.
    /// </summary>
    public void Activate()
    {
        var effect = _p.Effect();
        effect.Initialize(new EffectParameters
        {
            Source = this
        });
        effect.Resolve();
    }
}

public class ActivatedAbilityParameters
{
    public string Name;
    public string Text;
    public Func<IEffectSource, string> DynamicText;
    /// <summary>
    /// By default the ability is shown and can be activated on any cell.
    /// </summary>
    public Func<CellContext, bool> Condition = _ => true;
    public Func<CellContext, bool> VisibleCondition = _ => true;
    public Effect.Create Effect;
}
