/// <summary>
/// Region config entry: ID, title and a BlockedBy list that is empty by default.
/// </summary>
public class Region : Model
{
	public string Id;
	public string Title;
    public string[] BlockedBy;

	public Region ()
	{
        BlockedBy = new string[0];
    }
}
