/*
 * Rescales the bonus prices and upkeep consumption of every improvement on the source cell. The
 * per-resource multipliers come from one of three constructors: one production percent for every
 * known resource, a ready dictionary, or a function evaluated against the cell on the first
 * resolve. Tasks that are not price-blocked get their prices recomputed from the improvement's
 * base bonus and their productivity refreshed. Each of their upkeep sources then gets its
 * consumption set from the base rent.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChangeAllImprovementsCostEffect : Effect {
    private Dictionary<string, float> _resourcesModifier;
    /// <summary>
    /// Used only when no dictionary was given; its result is cached in _resourcesModifier on the
    /// first resolve, so later resolves reuse that result and never call the function again.
    /// </summary>
    private readonly System.Func<CellContext, Dictionary<string, float>> _getResourcesModifierFunc;
    private readonly float _consumptionPercent = 1f;

    public ChangeAllImprovementsCostEffect(float productionPercent = 1f, float consumptionPercent = 1f) {
        _consumptionPercent = consumptionPercent;
        // Every resource value in IconToResource gets the same multiplier, so productionPercent
        // 0.5 halves every bonus price.
        _resourcesModifier = new Dictionary<string, float>(Consts.Resource.IconToResource.Count);
        foreach (var resourceKeyValue in Consts.Resource.IconToResource) {
            _resourcesModifier.Add(resourceKeyValue.Value, productionPercent);
        }
    }

    public ChangeAllImprovementsCostEffect(Dictionary<string, float> resourcesModifier) {
        _consumptionPercent = 1f;
        _resourcesModifier = resourcesModifier;
    }

    public ChangeAllImprovementsCostEffect(System.Func<CellContext, Dictionary<string, float>> getResourcesModifierFunc) {
        _consumptionPercent = 1f;
        _getResourcesModifierFunc = getResourcesModifierFunc;
    }

    protected override void ResolveEffect() {
        List<Improvement> improvements = Source.Cell.GetImprovements();
        if (improvements == null || improvements.Count == 0) {
            return;
        }
        if (_resourcesModifier == null) {
            _resourcesModifier = _getResourcesModifierFunc(Source.Cell);
        }
        if (_resourcesModifier == null) {
            Debug.LogError("(ChangeAllImprovementsCostEffect) Resource modifier is null");
            return;
        }

        // Prices are rebuilt from the base bonus rather than scaled in place, so resolving twice
        // does not compound: bonus 2, absolute bonus 1 and multiplier 1.5 give 4.5 both times.
        for (int i = 0; i < improvements.Count; ++i) {
            Improvement improvement = improvements[i];
            CellTaskContext taskContext = Source.Cell.FindTask(improvement.Id);
            if (taskContext == null) {
                Debug.LogError("(ChangeAllImprovementsCostEffect) Failed to find task for " + improvement.Id);
                continue;
            }

            // Tasks blocked by ChangeImprovementCostEffect keep their zeroed prices, and this also
            // skips their upkeep loop below.
            if (taskContext.ImprovementPricesBlocked) {
                continue;
            }
            foreach (ResourceAmount resourceAmount in improvement.Bonus) {
                // Resources without a multiplier keep whatever price the task already has.
                if (!_resourcesModifier.ContainsKey(resourceAmount.ResourceId)) {
                    continue;
                }
                taskContext.Prices[resourceAmount.ResourceId] = (resourceAmount.Amount + Global.GetAbsoluteBonusToImprovement(improvement.Id)) * _resourcesModifier[resourceAmount.ResourceId];
            }
            taskContext.UpdateProductivity(Source.Cell.WorkersCount);
            foreach (ResourceAmount resourceAmount in improvement.Rent) {
                // Upkeep tasks are found by the improvementId_upkeep_resourceId name, the same
                // pattern RemoveImprovementEffect uses. Consumption is the base rent times
                // _consumptionPercent, which is 1 unless the first constructor set it.
                var upkeepTask = Source.Cell.GetTask(improvement.Id + "_upkeep_" + resourceAmount.ResourceId);
                var resourceModel = ResourceContext.ContextForResource(resourceAmount.ResourceId);
                var sourceModel = resourceModel.GetSourceById(upkeepTask.ModelID);
                sourceModel.Consumption = resourceAmount.Amount * _consumptionPercent;
                resourceModel.NotifySubscribers();
            }
        }
    }
}
