/// <summary>
/// Icon and background of an ability card, loaded from config/ability_assets and looked up by Name.
/// </summary>
public class AbilityAssets
{
    public string Name;
    public string IconId;
    public string BackgroundId;
}
