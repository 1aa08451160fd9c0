/*
 * Shows one map object immediately. It looks the object up by id on the map that holds the source
 * cell, or on the current map when there is no source cell. With joinCellId, the lowercased cell
 * ID is prefixed to the object id.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class ShowMapObjectEffect : Effect
{
    private string _mapObjectId;
    private readonly bool _joinCellId;
    private readonly bool _withDelay;
    private readonly bool _wonder;

    public ShowMapObjectEffect(string mapObjectId, bool joinCellId = false, bool withDelay = false, bool wonder = false)
    {
        _mapObjectId = mapObjectId;
        _joinCellId = joinCellId;
        _withDelay = withDelay;
        _wonder = wonder;
    }

    protected override void ResolveEffect()
    {
        var currentMapContext = GameContext.Current.GetCurrentMapContext();

        if (Source != null && Source.Cell != null)
        {
            currentMapContext = GameContext.Current.GetMapForCell(Source.Cell.ID);
            if (_joinCellId)
            {
                // E.g. cell ID "A12" and id "_tomb" give "a12_tomb".
                _mapObjectId = Source.Cell.ID.ToLowerInvariant() + _mapObjectId;
            }
        }

        // An empty id, or one missing from the map, leaves the effect without any action.
        if (!string.IsNullOrEmpty(_mapObjectId) && currentMapContext.MapObjects.ContainsKey(_mapObjectId))
        {
            var targetObject = currentMapContext.MapObjects[_mapObjectId];
            targetObject.ShowImmediately(null, _withDelay, wonder:_wonder);
        }
    }
}
