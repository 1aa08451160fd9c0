/*
 * Strategic improvement config and build state, with resource-keyed bonus and cost tables, plus
 * upgrade records that refer to an improvement by ID.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class StrategicImprovement : Model
{
    public string Id;
    public string IconId;
    public string BonusTextId;
    public Dictionary<string, float> Bonus;
    public Dictionary<string, float> Cost;
    public int Duration;
    public string WorkerAnimationId;
    public string RequiredTechId;
    [ReflectionCompare.DoNotCompare]
    public string Tooltip;
    [ReflectionCompare.DoNotCompare]
    public string BuildedTooltip;
    public int Level;
    public bool Builded;
    public bool Visible;
    public bool UpgradeActivated;

    /// <summary>
    /// Json.NET uses this parameterless constructor, so both dictionaries exist before saved values
    /// are added into them.
    /// </summary>
    [JsonConstructor]
    public StrategicImprovement()
    {
        Bonus = new Dictionary<string, float>();
        Cost = new Dictionary<string, float>();
    }

    /// <summary>
    /// The copy gets its own Bonus and Cost dictionaries, so edits to the copy's tables leave the
    /// original intact; as a new Model, it also receives a fresh ID.
    /// </summary>
    public StrategicImprovement Clone()
    {
        return new StrategicImprovement
        {
            Id = Id,
            IconId = IconId,
            BonusTextId = BonusTextId,
            Duration = Duration,
            WorkerAnimationId = WorkerAnimationId,
            RequiredTechId = RequiredTechId,
            Tooltip = Tooltip,
            BuildedTooltip = BuildedTooltip,
            Level = Level,
            Builded = Builded,
            Visible = Visible,
            Bonus = new Dictionary<string, float>(Bonus),
            Cost = new Dictionary<string, float>(Cost)
        };
    }
}

public class StrategicImprovementUpgrade : Model
{
    public string Id;
    public string IconId;
    public string StrategicImprovementId;
    public int Percent;
    public string[] Lands;
    public Dictionary<string, float> Bonuses;

    public StrategicImprovementUpgrade()
    {
        Lands = new string[0];
        Bonuses = new Dictionary<string, float>();
    }
}
