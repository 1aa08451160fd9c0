/*
 * Finalizes a built improvement on the source cell. It creates the completed-improvement task with
 * the improvement's bonus as prices and raises the population limit. Unless silent building mode
 * is on, it also moves the camera to the cell and posts a notification with the ability's icon.
 */
using UnityEngine;

public class CompleteImprovementEffect : Effect {
    private readonly Improvement _improvement;

    public CompleteImprovementEffect(Improvement improvement) {
        _improvement = improvement;
    }

    protected override void ResolveEffect() {
        if (!Global.SilentBuildingMode) {
            MapDragController.Instance.LookToAsync(Source.Cell);
        }
        if (Global.GameParamSelected("mode_mummy") && _improvement.Id == "cemetery") {
            Global.GlobalsEvent.TombsAndCemeteriesCounter++;
        }
        ImprovementCompletedTaskTemplate taskTemplate = new ImprovementCompletedTaskTemplate(_improvement);
        TaskTemplate.CreateTaskFrom(taskTemplate, Source.Cell, (CellTask task) => {
            // The palace task keeps the template's source type and gets no prices. Every other
            // task gets each bonus plus the global absolute bonus, so a bonus of 3 plus 1 gives a
            // price of 4.
            if (_improvement.Id != "palace") {
                task.SourceTypeId = "builds";
                foreach (ResourceAmount bonus in _improvement.Bonus) {
                    task.Prices.Add(bonus.ResourceId, bonus.Amount + Global.GetAbsoluteBonusToImprovement(_improvement.Id));
                }
            }
        });
        if (_improvement.PopulationLimitModifier > 0) {
            GameContext.Current.PopulationLimit += GameContext.Current.GetTotalPopulationLimit(_improvement);
        }
        if (!Global.SilentBuildingMode) {
            string abilityName = Improvement.ToAbilityName(_improvement.Id);
            string iconId = GameContext.Current.AbilityAssets[abilityName].IconId;
            string message = LocalizationManager.Get("imrpovement_completed_notification", LocalizationManager.Get(abilityName));
            UserInterfaceProvider.AddNotification(Source.Cell, iconId, "menu_gray", string.Empty, message);
        }
    }
}
