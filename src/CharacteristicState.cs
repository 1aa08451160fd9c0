/// <summary>
/// A named band of characteristic values with a mark key; Contains tests the inclusive range from
/// MinValue to MaxValue, so both bounds count as inside.
/// </summary>
public class CharacteristicState
{
    public CharacteristicState(string name, string mark, float min, float max)
    {
        Name = name;
        MinValue = min;
        MaxValue = max;
        Mark = mark;
    }

    public string Name { get; private set; }
    public string Mark { get; private set; }
    public float MinValue { get; private set; }
    public float MaxValue { get; private set; }

    public bool Contains(float value)
    {
        return value >= MinValue && value <= MaxValue;
    }
}
