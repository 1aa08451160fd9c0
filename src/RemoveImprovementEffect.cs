/*
 * Removes an improvement's task from a cell through a RemoveTaskEffect whose callback undoes the
 * improvement's side effects. The callback drops each upkeep task and its resource source, and it
 * lowers the population limit. It hides the improvement's map object and shows the object of the
 * cell's remaining last improvement instead. If no improvement is left and the cell has no wonder
 * task, it resets the terrain.
 */
using UnityEngine;

public class RemoveImprovementEffect : Effect {
    private readonly Improvement _improvement;
    private readonly bool _showNotification;

    public RemoveImprovementEffect(Improvement improvement, bool showNotification = true) {
        _improvement = improvement;
        _showNotification = showNotification;
    }

    protected override void ResolveEffect() {
        RemoveTaskEffect removeTask = new RemoveTaskEffect(_improvement.Id, (cell, task) => {
            foreach (var resourceRent in _improvement.Rent) {
                // Upkeep tasks are named after the removed task plus _upkeep_ and the resource,
                // matching the names the cost effects look up.
                var upkeepTask = cell.GetTask(task.Name + "_upkeep_" + resourceRent.ResourceId);
                var resourceModel = ResourceContext.ContextForResource(resourceRent.ResourceId);
                resourceModel.RemoveSource(upkeepTask.ModelID);
                // Subscribers are notified once per resource, so each resource model refreshes
                // right after its source is removed.
                resourceModel.NotifySubscribers();
                cell.RemoveTask(upkeepTask);
            }
            if (_improvement.PopulationLimitModifier > 0) {
                GameContext.Current.PopulationLimit -= GameContext.Current.GetTotalPopulationLimit(_improvement);
            }
            MapDragController.Instance.LookToAsync(Source.Cell);
            if (!string.IsNullOrEmpty(_improvement.MapObjectId)) {
                MapViewController.SoundToPlay = "building_destroyed";
            }
            cell.HideMapObject(_improvement.MapObjectId);
            var lastTask = cell.GetLastImprovement();
            if (lastTask != null) {
                lastTask.UpdateMapState();
                // Object ids are the lowercased cell id, then _obj_, then the task's map object
                // id.
                string objID = Source.Cell.ID.ToLowerInvariant() + "_obj_" + lastTask.MapObjectId;
                var effectShow = new ShowMapObjectEffect(objID, false);
                effectShow.Initialize(new EffectParameters() { Source = Source });
                effectShow.Resolve();
            } else {
                SoundController.Instance.Play("task_negative_1");
                if (cell.GetWonderTask() == null) {
                    // The terrain reset is queued as a coroutine rather than run here.
                    EffectQueue.Add(() => ChangeTerrain(cell.ID));
                }
            }
            if (_showNotification) {
                string abilityName = Improvement.ToAbilityName(_improvement.Id);
                string message = LocalizationManager.Get("imrpovement_demolished_notification", LocalizationManager.Get(abilityName));
                UserInterfaceProvider.AddNotification(cell, "icon_hammer", "menu_gray", string.Empty, message);
             }
        });
        removeTask.Initialize(new EffectParameters() { Source = Source });
        removeTask.Resolve();
    }

    private System.Collections.IEnumerator ChangeTerrain(string cellId) {
        // Waits 0.01 seconds before switching the cell to its Base terrain.
        yield return new WaitForSeconds(0.01f);
        MapViewController.GetCurrent().ActivateTerrain(cellId, "Base");
        yield return null;
    }
}
