/*
 * Adds per-resource productivity bonuses to the source cell, taken from a fixed dictionary or from
 * a function evaluated at resolve time, then has the cell recompute its productivity.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

public class AddProductivityToCell : Effect
{
    private readonly Func<Dictionary<string, float>> _resources;

    public AddProductivityToCell(Dictionary<string, float> resources)
    {
        // Wrapping the dictionary in a lambda lets both constructors share one resolve path.
        _resources = () => resources;
    }

    public AddProductivityToCell(Func<Dictionary<string, float>> getResources)
    {
        _resources = getResources;
    }

    protected override void ResolveEffect()
    {
        var res = _resources();
        foreach (var resource in res)
        {
            Source.Cell.CellResources[resource.Key].Productivity += resource.Value;
        }

        Source.Cell.UpdateProductivity();
    }
}
