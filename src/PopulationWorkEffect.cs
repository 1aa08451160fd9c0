/*
 * Adds the fixed construction amount to the global population limit each time it resolves; a
 * negative amount lowers it.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public class PopulationWorkEffect : Effect
{
    private int _amount;

    public PopulationWorkEffect(int amount)
    {
        _amount = amount;
    }

    protected override void ResolveEffect()
    {
        GameContext.Current.PopulationLimit += _amount;
    }
}
