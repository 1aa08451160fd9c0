/// <summary>
/// Map object entry with an ID and a visibility flag.
/// </summary>
public class MapObject : Model
{
	public string ID;
	public bool IsVisible;
	
	public MapObject ()
	{
	}
}
