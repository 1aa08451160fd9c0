/*
 * Hands a set of per-resource price modifiers, with a list of source type ids, to one named task
 * on the source's cell. The modifiers come either as a fixed dictionary or from a factory that
 * receives the cell. The factory runs lazily on the first resolve, and its result is cached in the
 * same field for later resolves. AllResources and AllImprovements build the two constructor
 * arguments.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using System.Linq;

public class ChangeModifierModifiersEffect : Effect
{
    private readonly string _taskName;
    private Dictionary<string, TaskPriceModifiers> _resourcesModifiers;
    private readonly Func<CellContext, Dictionary<string, TaskPriceModifiers>> _getResourcesModifiers;
    private readonly List<string> _sourceTypeIds;

    public ChangeModifierModifiersEffect(string taskName, Dictionary<string, TaskPriceModifiers> resourcesModifiers, List<string> sourceTypeIds)
    {
        _taskName = taskName;
        _resourcesModifiers = resourcesModifiers;
        _sourceTypeIds = sourceTypeIds;
    }
    
    public ChangeModifierModifiersEffect(string taskName, Func<CellContext, Dictionary<string, TaskPriceModifiers>> resourcesModifiers, List<string> sourceTypeIds)
    {
        _taskName = taskName;
        _getResourcesModifiers = resourcesModifiers;
        // ToList copies the incoming list, so later changes to the caller's list do not reach this
        // effect; the dictionary constructor keeps the caller's list object itself.
        _sourceTypeIds = sourceTypeIds.ToList();
    }

    public static Dictionary<string, TaskPriceModifiers> AllResources(float modifier)
    {
        return new Dictionary<string, TaskPriceModifiers>()
        {
            { "food", new TaskPriceModifiers() { MultiplyModifier = modifier } },
            { "production", new TaskPriceModifiers() { MultiplyModifier = modifier } },
            { "luxury", new TaskPriceModifiers() { MultiplyModifier = modifier } },
            { "army", new TaskPriceModifiers() { MultiplyModifier = modifier } },
            { "culture", new TaskPriceModifiers() { MultiplyModifier = modifier } },
            { "authority", new TaskPriceModifiers() { MultiplyModifier = modifier } }
        };
    }

    /// <summary>
    /// The extra ids come first and "builds" is always appended last; with no arguments the list
    /// holds only "builds".
    /// </summary>
    public static List<string> AllImprovements(params string[] additional)
    {
        var list = new List<string>();
        list.AddRange(additional);
        list.Add("builds");
        return list;
    }

    protected override void ResolveEffect()
    {
        // If the cell has no task by that name, nothing is applied and only a warning is logged.
        var task = Source.Cell.FindTask(_taskName);

        if (task == null)
        {
            Debug.LogWarning($"Failed to find task {_taskName}");
            return;
        }

        // The factory runs only while the cached dictionary is null, so if it returns null it is
        // invoked again on the next resolve.
        if (_resourcesModifiers == null && _getResourcesModifiers != null)
            _resourcesModifiers = _getResourcesModifiers.Invoke(Source.Cell);

        task.AddModifierModifiers(_resourcesModifiers, _sourceTypeIds);
    }
}
