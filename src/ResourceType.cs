/// <summary>
/// Resource ids, the keys of GameContext.ResourcesContext.
/// </summary>
public static class ResourceType
{
	public const string Food = Consts.Resource.Food;
	public const string Production = Consts.Resource.Production;
	public const string Luxury = Consts.Resource.Luxury;
	public const string Culture = Consts.Resource.Culture;
	public const string Authority = Consts.Resource.Authority;
}
