/*
 * The lock and unlock effects use the same filter. Each resource on the source cell not named in
 * ResourcesToIgnore gets AddLock or RemoveLock, and non-city cells also lock or unlock production
 * through the game context by cell ID.
 */
using System.Collections.Generic;

public class LockCellResourcesEffect : Effect
{
    /// <summary>
    /// Empty by default, so every resource on the cell is affected; fill it through an initializer
    /// before the effect resolves.
    /// </summary>
    public List<string> ResourcesToIgnore = new List<string>();

    public LockCellResourcesEffect()
    {
    }

    protected override void ResolveEffect()
    {
        foreach (var cellResource in Source.Cell.CellResources)
        {
            if (ResourcesToIgnore.Contains(cellResource.Key)) continue;

            cellResource.Value.AddLock();
        }

        if (!Source.Cell.CityCell)
            GameContext.Current.LockProductionEgyptCell(Source.Cell.ID);
    }
}

public class UnlockCellResourcesEffect : Effect
{
    public List<string> ResourcesToIgnore = new List<string>();

    public UnlockCellResourcesEffect()
    {
    }

    protected override void ResolveEffect()
    {
        foreach (var cellResource in Source.Cell.CellResources)
        {
            if (ResourcesToIgnore.Contains(cellResource.Key)) continue;

            cellResource.Value.RemoveLock();
        }

        if (!Source.Cell.CityCell)
            GameContext.Current.UnlockProductionEgyptCell(Source.Cell.ID);
    }
}
