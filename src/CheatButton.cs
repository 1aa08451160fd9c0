/// <summary>
/// Data record for a cheat panel button: its group, icon, name id, and the event it is linked to.
/// </summary>
public class CheatButton : Model
{
    public string Id;
    public int PanelGroup;
    public string IconId;
    public string EventId;
    public string NameId;
}
