/// <summary>
/// Starts a land-clearing task for the given ability on the source cell, overriding the template's
/// complexity with the duration given at construction.
/// </summary>
public class ClearLandEffect : Effect {
    private readonly string _abilityId;
    private int _duration;

    public ClearLandEffect(string abilityId, int duration) {
        _abilityId = abilityId;
        _duration = duration;
    }

    protected override void ResolveEffect() {
        ClearLandTaskTemplate template = new ClearLandTaskTemplate(_abilityId);
        TaskTemplate.CreateTaskFrom(template, Source.Cell, (CellTask task) => { task.Complexity = _duration; });
    }
}
