/// <summary>
/// Society description record linking a name and text to a race ID.
/// </summary>
public class SocietyInfo
{
    public string Id;
    public string Name;
    public string Description;
    public string RaceId;
}
