/// <summary>
/// Creates a demolish-improvement task for the given improvement on the source cell from its
/// template, with no setup callback and the flag set to false.
/// </summary>
public class DemolishImprovementEffect : Effect {
    private readonly Improvement _improvement;

    public DemolishImprovementEffect(Improvement improvement) {
        _improvement = improvement;
    }

    protected override void ResolveEffect() {
        DemolishImprovementTaskTemplate taskTemplate = new DemolishImprovementTaskTemplate(_improvement);
        TaskTemplate.CreateTaskFrom(taskTemplate, Source.Cell, null, false);
    }
}
