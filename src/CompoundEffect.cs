/*
 * Groups child effects so that they share one initialization and resolve together in the order
 * given to the constructor.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class CompoundEffect : Effect
{
    private List<Effect> _childEffects = new List<Effect>();

    public CompoundEffect(params Effect[] effects)
    {
        _childEffects.AddRange(effects);
    }

    public override void Initialize(EffectParameters p)
    {
        base.Initialize(p);
        foreach (var effect in _childEffects)
        {
            // Every child gets the same parameters, so all of them use the parent's source and
            // targets.
            effect.Initialize(p);
        }
    }

    protected override void ResolveEffect()
    {
        foreach (var e in _childEffects)
        {
            e.Resolve();
        }
    }
}
