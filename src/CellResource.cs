/// <summary>
/// Holds one resource's ID, productivity, lock count and two modifiers for a map cell; the lock
/// count starts at zero.
/// </summary>
public class CellResource : Model
{
    public CellResource(string resourceId, float productivity)
    {
        LocksCount = 0;
        ResourceId = resourceId;
        Productivity = productivity;
    }

    public string ResourceId { get; private set; }
    public float Productivity { get; set; }
    public int LocksCount { get; set; }
    public float ProductivityModifier;
    internal float PercentageModifier;
}
