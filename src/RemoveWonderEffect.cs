/*
 * Removes a wonder from the source cell through RemoveTaskEffect. The removal callback deletes
 * each upkeep task named after the task, "_upkeep_" and the resource id, and unregisters it as a
 * source of that resource. It then hides the wonder's map object and resets the cell terrain to
 * Base.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public class RemoveWonderEffect : Effect
{
    private readonly Wonder _wonder;

    public RemoveWonderEffect(Wonder wonder)
    {
        _wonder = wonder;
    }

    protected override void ResolveEffect()
    {
        var removeEffect = new RemoveTaskEffect(_wonder.Id,
            ((cell, task) =>
            {
                foreach (var rent in _wonder.Rent)
                {
                    // Assumes an upkeep task exists for every rent entry.
                    var cellTask = cell.GetTask(task.Name + "_upkeep_" + rent.ResourceId);
                    var resourceCtx = ResourceContext.ContextForResource(rent.ResourceId);
                    resourceCtx.RemoveSource(cellTask.ModelID);
                    resourceCtx.NotifySubscribers();
                    cell.RemoveTask(cellTask);
                }

                // Cell ids starting with "E" are treated as Egypt-map cells; all others use the
                // city map.
                var city = Source.Cell.ID.StartsWith("E") ? GameContext.Current.Egypt : GameContext.Current.City;
                if (city.MapObjects.ContainsKey(_wonder.MapObjectId))
                {
                    city.MapObjects[_wonder.MapObjectId].HideImmediately();
                }

                MapViewController.GetCurrent().ActivateTerrain(cell.ID, "Base");
            }));
        removeEffect.Initialize(new EffectParameters { Source = Source });
        removeEffect.Resolve();
    }
}
