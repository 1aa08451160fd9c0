/// <summary>
/// Tech ids, the keys of GameContext.Techs.
/// </summary>
public static class Technologies
{
	public const string TechSlavery = "tech_slavery";
}
