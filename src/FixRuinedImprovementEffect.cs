/// <summary>
/// Starts repair of a ruined improvement on the source cell. The task has the given duration, is
/// tagged with the building source type, and charges half of each build cost as a negative price,
/// so a cost of 10 becomes -5.
/// </summary>
public class FixRuinedImprovementEffect : Effect {
    private readonly Improvement _improvement;
    private readonly int _duration;

    public FixRuinedImprovementEffect(Improvement improvement, int duration) {
        _improvement = improvement;
        _duration = duration;
    }

    protected override void ResolveEffect() {
        FixRuinedImprovementTaskTemplate taskTemplate = new FixRuinedImprovementTaskTemplate(_improvement, _duration);
        TaskTemplate.CreateTaskFrom(taskTemplate, Source.Cell, (CellTask task) => {
            task.SourceTypeId = "building";
            foreach (ResourceAmount resourceAmount in _improvement.Cost) {
                task.Prices.Add(resourceAmount.ResourceId, -0.5f * resourceAmount.Amount);
            }
        });
    }
}
