/*
 * Config record for one improvement: cost, rent and bonus resource lists, unlock links and
 * visuals. The constructor starts every array empty, so fields missing from config read as empty
 * rather than null.
 */
using Newtonsoft.Json;

public class Improvement : Model
{
	public string Id;
	public string Description;
	public int Level;
	public int Duration;

	public int PopulationLimitModifier;
	public string ProgressAnimationId;
	public string CompletedAnimationId;
    public string CompleteBackgroundId;

	public string TerrainId;
	public string MapObjectId;

	public string RequiredTechId;
    public ResourceAmount[] Cost;
    public ResourceAmount[] Rent;
    public ResourceAmount[] Bonus;
    public string[] OpenImprovements;
    public string[] Landscapes;

    public Improvement() {
        Cost = new ResourceAmount[0];
        Rent = new ResourceAmount[0];
        Bonus = new ResourceAmount[0];

        OpenImprovements = new string[]{};
        Landscapes = new string[] { };
    }

    /// <summary>
    /// Builds a localization key; for example, the ID farm gives ability_farm_name.
    /// </summary>
    public static string ToAbilityName(string improvementId)
    {
        var abilityLabelId = string.Format("ability_{0}_name", improvementId);
        return abilityLabelId;
    }
}

public class ResourceAmount
{
    public string ResourceId;
    public float Amount;

    public ResourceAmount() {}
}
