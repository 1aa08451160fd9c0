/// <summary>
/// Data record for a direction: its id and the messages shown for exploring and for controlling it.
/// </summary>
public class Direction : Model
{
    public string ID;
    public string ExploreMessage;
    public string ControlMessage;
}
