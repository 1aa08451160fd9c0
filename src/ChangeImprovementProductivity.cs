/*
 * Adds fixed amounts to the existing prices of one improvement task on the source cell, then
 * notifies the task's subscribers; repeated resolves accumulate, so two resolves with +1 raise a
 * price by 2.
 */
using System.Collections.Generic;

public class ChangeImprovementProductivity : Effect {
    private readonly string _improvementId;
    private readonly List<ResourceAmount> _resources;

    public ChangeImprovementProductivity(string improvementId, List<ResourceAmount> resources) {
        _improvementId = improvementId;
        _resources = resources;
    }

    protected override void ResolveEffect() {
        CellTaskContext task = Source.Cell.FindTask(_improvementId);
        foreach(ResourceAmount resAmount in _resources) {
            task.Prices[resAmount.ResourceId] += resAmount.Amount;
        }
        task.NotifySubscribers();
    }
}
