/*
 * Runs a caller-supplied callback as an effect, either with no arguments or with the source
 * effect's cell as the argument.
 */
using System;

public class ActionOnResolveEffect : Effect
{
    private Action _onResolve;
    private Action<CellContext> onResolveCtx;

    public ActionOnResolveEffect(Action onResolve)
    {
        _onResolve = onResolve;
    }

    public ActionOnResolveEffect(Action<CellContext> onResolve)
    {
        onResolveCtx = onResolve;
    }

    protected override void ResolveEffect()
    {
        // Each constructor sets only one field, so at most one branch applies.
        if (_onResolve != null)
            _onResolve();
        else if (onResolveCtx != null)
            onResolveCtx(Source.Cell);
    }
}
