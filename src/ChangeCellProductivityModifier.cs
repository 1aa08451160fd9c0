/// <summary>
/// Adds a fixed integer productivity modifier to the source cell each time it resolves.
/// </summary>
public class ChangeCellProductivityModifier : Effect
{
    private readonly int _value;

    public ChangeCellProductivityModifier(int value)
    {
        _value = value;
    }

    protected override void ResolveEffect()
    {
        Source.Cell.AddProductivityModifier(_value);
    }
}
