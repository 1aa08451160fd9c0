/// <summary>
/// Holds the army resource id, the same string as Constants.Resource_Army.
/// </summary>
public static class ResourceTypes
{
	public const string Army = Consts.Resource.Army;
}
