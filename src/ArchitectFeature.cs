/// <summary>
/// Plain data record: identifier, name, description, an integer Min/Max range, a positive flag and
/// a group number.
/// </summary>
public class ArchitectFeature
{
    public string Id;
    public string Name;
    public string Description;
    public int Min;
    public int Max;
    public bool IsPositive;
    public int Group;
}
