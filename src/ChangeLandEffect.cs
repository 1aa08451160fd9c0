/*
 * Converts the source cell's land type to a cleared one: wildgrove becomes grassland, and thicket
 * and both swamp kinds become savanna. The old type's resource bonus is taken off cell
 * productivity before the switch, and the new type's bonus is added after it. The matching
 * clearing task is removed through a nested RemoveTaskEffect. The improvements task icon and the
 * map terrain are then refreshed. The parameterless constructor converts silently and gives no
 * production reward.
 */
using UnityEngine;

public class ChangeLandEffect : Effect {
    private readonly string _iconId, _backgroundId, _notificationText;
    private readonly bool _addBonus;
    public ChangeLandEffect(string notificationIcon, string backgroundId = "menu_gray", string notificationText = null) {
        _iconId = notificationIcon;
        _backgroundId = backgroundId;
        _notificationText = notificationText;
        _addBonus = true;
    }

    public ChangeLandEffect() {
        _iconId = string.Empty;
        _backgroundId = string.Empty;
        _notificationText = string.Empty;
        _addBonus = false;
    }

    protected override void ResolveEffect() {
        // The parameterless constructor sets an empty icon, which is what turns notifications off.
        bool showNotification = !string.IsNullOrEmpty(_iconId);
        // Remove old bonus
        var bonus = Source.Cell.CellLandType.Bonus;
        foreach (ResourceAmount resource in bonus) {
            // Removal subtracts amount plus modifier and the later addition adds amount minus
            // modifier: productivity 5 with an old bonus of 2 and modifier 1 drops to 2, and a new
            // bonus of 3 then raises it to 4.
            Source.Cell.CellResources[resource.ResourceId].Productivity -= resource.Amount + Source.Cell.CellResources[resource.ResourceId].Modifier;
        }
            
        // Change cell type
        if (Source.Cell.CellLandType.ID == "e_wildgrove") {
            Source.Cell.CellLandType = GameContext.Current.CellLandTypes["e_grassland"];
            if (showNotification) {
                UserInterfaceProvider.AddNotification(Source.Cell, _iconId, _backgroundId, string.Empty, _notificationText ?? LocalizationManager.Get("improvement_thicket_clear_notification", 5));
            }
            if (_addBonus) {
                // A one-off grant of 5 production, given only when the notification constructor
                // was used; swamp clearing grants none.
                GameContext.Current.ResourcesContext["production"].Count += 5;
            }
            if (Source.Cell.HasTask("task_wildgrove_name")) {
                // Nested effects are initialized with this effect's source so they act on the same
                // cell, then resolved at once.
                var effect = new RemoveTaskEffect("task_wildgrove_name", null, true, string.Empty, string.Empty, "menu_gray", false);
                effect.Initialize(new EffectParameters() { Source = Source });
                effect.Resolve();
            }
        }
            
        if (Source.Cell.CellLandType.ID == "e_thicket") {
            Source.Cell.CellLandType = GameContext.Current.CellLandTypes["e_savanna"];
            if (showNotification) {
                UserInterfaceProvider.AddNotification(Source.Cell, _iconId, _backgroundId, string.Empty, _notificationText ?? LocalizationManager.Get("improvement_thicket_clear_notification", 5));
            }
            if (_addBonus) {
                GameContext.Current.ResourcesContext["production"].Count += 5;
            }
            if (Source.Cell.HasTask("task_wildgrove_name")) {
                var effect = new RemoveTaskEffect("task_wildgrove_name", null, true, string.Empty, string.Empty, "menu_gray", false);
                effect.Initialize(new EffectParameters() { Source = Source });
                effect.Resolve();
            }
        }
            
        if (Source.Cell.CellLandType.ID == "e_swamp_gathering" || Source.Cell.CellLandType.ID == "e_swamp_hunting") {
            Source.Cell.CellLandType = GameContext.Current.CellLandTypes["e_savanna"];
            if (showNotification) {
                UserInterfaceProvider.AddNotification(Source.Cell, _iconId, _backgroundId, string.Empty, _notificationText ?? LocalizationManager.Get("improvement_swamp_clear_notification"));
            }
            if (Source.Cell.HasTask("task_swamp_name")) {
                var effect = new RemoveTaskEffect("task_swamp_name", null, true, string.Empty, string.Empty, "menu_gray", false);
                effect.Initialize(new EffectParameters() { Source = Source });
                effect.Resolve();
            }
        }
            
        // Set new bonus
        bonus = Source.Cell.CellLandType.Bonus;
        foreach (ResourceAmount resource in bonus) {
            Source.Cell.CellResources[resource.ResourceId].Productivity += resource.Amount - Source.Cell.CellResources[resource.ResourceId].Modifier;
        }

        // A land type with no icon leaves the improvements task icon unchanged.
        var iconForTask = Source.Cell.CellLandType.IconId;
        if (!string.IsNullOrEmpty(iconForTask)) {
            var resourcesTask = Source.Cell.FindTask("task_improvements_name");
            if (resourcesTask != null) {
                resourcesTask.TaskIconId = iconForTask;
            }                
        }

        MapViewController.GetCurrent().ActivateTerrain(Source.Cell.ID, "Base");
    }
}
