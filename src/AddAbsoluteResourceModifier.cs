/*
 * Adds a one-off event source to a global resource: a positive value becomes production, any other
 * value becomes consumption of its magnitude, and subscribers are then notified.
 */
using Newtonsoft.Json;

public class AddAbsoluteResourceModifier : Effect
{
    private readonly float _value;
    private readonly string _resourceId;

    public AddAbsoluteResourceModifier(string resourceId, float value)
    {
        _value = value;
        _resourceId = resourceId;
    }

    protected override void ResolveEffect()
    {
        var source = SourceContext.Create(new GameEvent(), "events");

        // Example: value -3 gives Consumption 3; a value of zero takes the consumption branch with
        // 0.
        if (_value > 0)
            source.Production = _value;
        else
            source.Consumption = -_value;

        GameContext.Current.ResourcesContext[_resourceId].AddSource(source);
        source.NotifySubscribers();
    }
}
