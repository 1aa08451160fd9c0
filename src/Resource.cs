/*
 * Resource definition plus its running count, previous count and the sources that produce or
 * consume it.
 */
using System.Collections.Generic;

public class Resource: Model
{
	public string ID;
	public string Name;
	public string Description;
	public string ZeroLevelEventId;
	public string ExtraTip;
	
	public bool IsUnlocked;
	public bool IsPercentage;
	public float Count;
	public float PrevCount;
	public string IconId;
	public string IconBackgroundId;
	
	public List<Source> Sources;

	/// <summary>
	/// Delegates to a shared icon-to-resource table.
	/// </summary>
	public static Dictionary<string, string> IconToResource { get { return Consts.Resource.IconToResource; } }
	
	public Resource () {
		Sources = new List<Source>();
	}
}
