/*
 * Switches one improvement on a cell between a disabled state and its original values. Disabled
 * means zero bonus prices, zero upkeep and a price block. The improvement is either fixed at
 * construction or, with the second constructor, taken afresh on each resolve from the cell's last
 * improvement task. The price block makes ChangeAllImprovementsCostEffect skip the task. Disabling
 * lowers the population limit and restoring raises it back.
 */
using UnityEngine;

public class ChangeImprovementCostEffect : Effect {
    private Improvement _improvement;

    private readonly bool _toOriginalValues;
    private readonly bool _takeLastImprovement;
    private readonly bool _reducePopulationLimit;

    public ChangeImprovementCostEffect(Improvement improvement, bool toOriginalValues = false, bool reducePopulationLimit = true) {
        _improvement = improvement;
        _toOriginalValues = toOriginalValues;
        _reducePopulationLimit = reducePopulationLimit;
    }

    public ChangeImprovementCostEffect(bool toOriginalValues, bool reducePopulationLimit = true) {
        _takeLastImprovement = true;
        _toOriginalValues = toOriginalValues;
        _reducePopulationLimit = reducePopulationLimit;
    }

    protected override void ResolveEffect() {
        if (_takeLastImprovement) {
            CellTaskContext lastImprovementTask = Source.Cell.GetLastImprovement();
            if (lastImprovementTask == null) {
                return;
            }
            // Overwrites _improvement, so the stored improvement follows whatever the last
            // improvement is at each resolve.
            _improvement = GameContext.Current.Improvements[lastImprovementTask.Name];
        }
        CellTaskContext taskContext = Source.Cell.FindTask(_improvement.Id);
        if (taskContext == null) {
            return;
        }
        foreach (ResourceAmount resourceAmount in _improvement.Bonus) {
            // The block flag changes only inside this loop, so an improvement with no bonus
            // entries leaves the flag as it was.
            if (_toOriginalValues) {
                taskContext.Prices[resourceAmount.ResourceId] = resourceAmount.Amount;
                taskContext.ImprovementPricesBlocked = false;
            } else {
                taskContext.Prices[resourceAmount.ResourceId] = 0;
                taskContext.ImprovementPricesBlocked = true;
            }
        }
        taskContext.UpdateProductivity(Source.Cell.WorkersCount);

        foreach (ResourceAmount resourceAmount in _improvement.Rent) {
            var upkeepTask = Source.Cell.GetTask(_improvement.Id + "_upkeep_" + resourceAmount.ResourceId);
            var resourceModel = ResourceContext.ContextForResource(resourceAmount.ResourceId);
            var sourceModel = resourceModel.GetSourceById(upkeepTask.ModelID);
            if (_toOriginalValues) {
                sourceModel.Consumption = resourceAmount.Amount;
            } else {
                sourceModel.Consumption = 0;
            }
            resourceModel.NotifySubscribers();
        }

        // Disabling subtracts the improvement's total population limit and restoring adds it back,
        // so a limit of 4 moves the global limit by -4 and later by +4.
        if (_reducePopulationLimit && _improvement.PopulationLimitModifier > 0) {
            int sign = _toOriginalValues ? 1 : -1;
            GameContext.Current.PopulationLimit += sign * GameContext.Current.GetTotalPopulationLimit(_improvement);
        }
    }
}
