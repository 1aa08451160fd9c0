/*
 * Wraps one strategic improvement built on a map cell, handling its level, upgrade tasks, tooltip
 * text and map object. UpgradeLevel either completes at once in instant build mode or cancels the
 * cell's active task and queues an upgrade task. That task's prices are scaled by level, landscape
 * and decentralization. UpdateTooltip builds both tooltips from localized strings and uses
 * ToCostText, which applies the same land and decentralization factors. Setting Level clears
 * UpgradeActivated, rebuilds the tooltip, notifies subscribers and refreshes the map object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using ReflectionCompare;

public class StrategicImprovementContext : Context
{
    /// <summary>
    /// Number passed into the population bonus line that UpdateTooltip appends for settlements.
    /// </summary>
    public const int LimitFromSettlements = 1;
    /// <summary>
    /// Value shown in the administration tooltip once tech_hereditary_bureaucracy is explored.
    /// </summary>
    public const float DecentralizationFromAdmin = 1;

    public readonly StrategicImprovement improvement;
    private readonly CellContext _cell;

    public StrategicImprovementContext(CellContext cell, StrategicImprovement improvement)
    {
        _cell = cell;
        this.improvement = improvement;

        // While the required tech is unexplored, this context is registered through AddDependecy
        // on that tech; OnDependencyChanded rebuilds the tooltip.
        if (!CanBeUpgraded)
            GameContext.Current.Techs[this.improvement.RequiredTechId].AddDependecy(this);
    }

    /// <summary>
    /// Grows by 1.5 for each level: level 0 gives 1, level 1 gives 1.5 and level 2 gives 2.25.
    /// </summary>
    public float CostIncrementByLevel { get { return Mathf.Pow(1.5f, Level); } }

    public override void OnDependencyChanded()
    {
        UpdateTooltip();
    }

    public override Guid ModelID()
    {
        return improvement.ModelID;
    }

    public String IconId { get { return improvement.IconId; } }
    public String Id { get { return improvement.Id; } }
    public String BonusTextId { get { return improvement.BonusTextId; } }

    public Dictionary<String, float> Bonus { get { return improvement.Bonus; } }
    public Dictionary<String, float> Cost { get { return improvement.Cost; } }

    public Int32 Duration { get { return improvement.Duration; } }
    public String WorkerAnimationId { get { return improvement.WorkerAnimationId; } }

    [DoNotCompare]
    public String Tooltip
    {
        get { return improvement.Tooltip; }
        set
        {
            improvement.Tooltip = value;
            NotifySubscribers();
        }
    }

    public String BuildedTooltip
    {
        get
        {
            return improvement.BuildedTooltip;
        }
        set
        {
            improvement.BuildedTooltip = value;
        }
    }

    public Boolean Builded { get { return improvement.Builded; } set { improvement.Builded = value; NotifySubscribers(); } }
    public Boolean Visible { get { return improvement.Visible; } set { improvement.Visible = value; NotifySubscribers(); } }
    /// <summary>
    /// The order matters: the upgrade flag is cleared and the tooltip rebuilt for the new level
    /// before subscribers are notified and the map object is refreshed.
    /// </summary>
    public Int32 Level { get { return improvement.Level; } set { improvement.Level = value; UpgradeActivated = false; UpdateTooltip(); NotifySubscribers(); UpdateMapObject();  } }
    /// <summary>
    /// True when no tech is required or the required tech is explored.
    /// </summary>
    public Boolean CanBeUpgraded { get { return string.IsNullOrEmpty(improvement.RequiredTechId) || GameContext.Current.Techs[improvement.RequiredTechId].Explored; } }

    public void UpdateMapObject()
    {
        // Unbuilt improvements never get a map object.
        if (!improvement.Builded)
            return;

        // On the first call the cell gets an object id such as "<cell id>_obj_Houses_3". Pastures
        // use Pasture and every other improvement uses Houses; the integer Random.Range gives a
        // variant from 1 to 4.
        if (String.IsNullOrEmpty(_cell.StrategicImprovementsMapObjectId))
        {
            String strategic = improvement.Id == "pastures" ? "Pasture" : "Houses";
            var randomIndex = UnityEngine.Random.Range(1, 5);
            _cell.StrategicImprovementsMapObjectId = String.Format("{0}_obj_{1}_{2}", _cell.ID, strategic, randomIndex);
        }

        var egypt = GameContext.Current.Egypt;

        // An unknown object id is logged and the method stops, leaving Visible unchanged.
        if (!egypt.MapObjects.ContainsKey(_cell.StrategicImprovementsMapObjectId))
        {
            Debug.LogErrorFormat("MapObject not found: {0} at {1}", _cell.StrategicImprovementsMapObjectId, _cell.ID);
            return;
        }

        // Visible works as a once-only guard; after it is set, later calls stop here.
        if (Visible)
            return;

        Visible = true;

        String category = "all";
        if (improvement.Id == "cultivated_land")
            category = "Fields";
        else if (improvement.Id == "settlements")
            category = "House";
        else if (improvement.Id == "fortress" || improvement.Id == "barracks")
            category = "Barracks";
        else if (improvement.Id == "temples")
            category = "Temple";
        else if (improvement.Id == "administration" || improvement.Id == "necropolis")
            category = "Administrative structures";
    }

    public Boolean UpgradeActivated { get { return improvement.UpgradeActivated; } private set { improvement.UpgradeActivated = value; } }

    /// <summary>
    /// Converts the decentralization cost into a multiplier clamped to [0, 1]; for example, 20
    /// gives 0.8 and 150 gives 0.
    /// </summary>
    public float Decentralization { get { return Mathf.Clamp01(1f - 0.01f * GameContext.Current.GetImprovementCostFromDecentralization()); } }
    public String Name { get { return LocalizationManager.Get("strategic_improvement_" + Id + "_name"); } }

    /// <summary>
    /// Sums the bonuses of strategic resources from explored resource tasks on the cell, per
    /// resource id. For example, two tasks each giving 1.5 of the same resource produce "+3"
    /// followed by that resource's icon tag.
    /// </summary>
    public String GetBonusForStrategicResources()
    {
        var bonus = _cell.AssignedTasks.Where(x => x.IsStrategicResource && x.StrategicResourceExplored).
                            SelectMany(x => GameContext.Current.StrategicResources[x.StrategicResourceId].Bonus).GroupBy(x => x.ResourceId).
                            ToDictionary(key => key.Key, value => value.Sum(x => x.Amount));

        return String.Join(" ", bonus.Select(x => String.Format("+{0} <icon={1}/>", x.Value.ToString("0.#"), Consts.Resource.ResourceToIcon[x.Key])).ToArray());
    }

    public void UpgradeLevel()
    {
        // Instant mode creates no task and charges no price; it sets the flag and runs the
        // completion event on the cell at once.
        if (Global.InstantBuildingModeEnabled)
        {
            UpgradeActivated = true;
            GameContext.Current.RunEvent("CompleteStrategicImprovement", _cell);
        }
        else
        {
            // The cell's current task is cancelled before the upgrade task is created.
            _cell.CancelTask(_cell.ActiveTask, false, true);

            var activator = new StrategicImprovementUpgradeTaskTemplate(_cell, this);
            TaskTemplate.CreateTaskFrom<StrategicImprovementUpgradeTaskTemplate>(activator, _cell, (task) =>
            {
                task.Name = "UpgradeStrategicImprovement";
                task.Complexity = Duration;
                task.Capacity = 1;
                task.TaskIconId = IconId;
                task.TaskBackgroundId = "work_gold";
                task.WorkerAnimationId = WorkerAnimationId;
                task.WorkerBackgroundId = WorkerAnimationId == "work_man_building" ? "district_builder" : "district_pasture";
                if (Id == "administration") task.WorkerBackgroundId = null;
                task.CancelableWhenEmpty = true;
                task.FinalEventId = "CompleteStrategicImprovement";
                task.CancelEventId = "CancelStrategicImprovement";
                task.TaskEffect = true;
                task.WorkerRequired = true;
                // With level 1, desert and a Decentralization of 0.8, the modifier is 1.5 × 9 ×
                // 0.8 = 10.8, so a base cost of 10 becomes a price of -108.
                float modifier = CostIncrementByLevel * GetCostModifierByLand() * Decentralization;
                task.SourceTypeId = "building";
                foreach (var c in Cost)
                {
                    var cost = modifier * c.Value;
                    // Prices are stored as negative amounts.
                    task.Prices.Add(c.Key, -1f * cost);
                }
            });
            UpgradeActivated = true;
        }
    }

    /// <summary>
    /// Savannah and mountains multiply costs by 6, desert by 9 and any other landscape by 1.
    /// </summary>
    private float GetCostModifierByLand()
    {
        if (_cell.CellLandscape.ID == "landscape_savannah" || _cell.CellLandscape.ID == "landscape_mountains")
        {
            return 6;
        }
        else if (_cell.CellLandscape.ID == "landscape_desert")
        {
            return 9;
        }
        else
        {
            return 1;
        }
    }

    /// <summary>
    /// Only clears the flag; any queued task is left as it is.
    /// </summary>
    public void CancelUpgradeLevel()
    {
        UpgradeActivated = false;
    }

    public void UpdateTooltip()
    {
        String title = LocalizationManager.Get("strategic_improvement_" + Id + "_name");
        String descr = LocalizationManager.Get("strategic_improvement_" + Id + "_description");
        String bonus;

        switch (BonusTextId)
        {
            case "ui_strategic_improvement_bonus_to_fortress":
                // Fills the fortress text with CombatController's total fortress bonus times 100,
                // the value of the first Bonus entry and "sword".
                bonus = LocalizationManager.Get(BonusTextId, CombatController.GetTotalFortressBonus() * 100f, Bonus.First().Value, "sword");
                break;
            case "ui_strategic_improvement_bonus_to_strategic_resources":
                bonus = LocalizationManager.Get(BonusTextId, GetBonusForStrategicResources());
                break;
            case "necropolis_bonus_text":
                bonus = LocalizationManager.Get(BonusTextId, Bonus.First().Value.ToString("0.#"));
                break;
            default:
                // Only barracks add the current Level to each bonus value; bonus 2 at level 3 is
                // shown as 5. Each entry becomes a value followed by an icon id, flattened into a
                // single argument array.
                var levelModifier = 0;
                if (Id == "barracks")
                    levelModifier = Level;
                bonus = LocalizationManager.Get(BonusTextId, Bonus.SelectMany(x => new String[] { (x.Value + levelModifier).ToString(), Consts.Resource.ResourceToIcon[x.Key] }).ToArray());
                break;
        }


        // These extra lines are appended after any branch of the switch above.
        if (Id == "settlements")
            bonus += LocalizationManager.Get("ui_strategic_improvement_bonus_to_population", LimitFromSettlements);
        if (Id == "administration" && GameContext.Current.Techs["tech_hereditary_bureaucracy"].Explored)
            bonus += "\n" + LocalizationManager.Get("necropolis_bonus_text", DecentralizationFromAdmin.ToString("0.#"));

        // Passes only the level factor, because ToCostText applies the land and decentralization
        // factors itself; the displayed cost therefore matches the task prices built in
        // UpgradeLevel.
        var cost = LocalizationManager.Get("ui_strategic_improvement_cost", ToCostText(modifier: CostIncrementByLevel), Duration);

        String howBuild = String.Empty;
        // Unexplored required tech adds a line naming that tech.
        if (!CanBeUpgraded)
        {
            howBuild = String.Format("\n{0}", LocalizationManager.Get("ui_tech_requirements", GameContext.Current.Techs[improvement.RequiredTechId].Name));
        }

        var hints = LocalizationManager.Get("ui_strategic_improvements_hint");

        BuildedTooltip = LocalizationManager.Get("ui_strategic_improvements_tooltip", String.Format("\n<color=green>{0}</color>", bonus), title, descr);
        // Shows Level + 1, the level the next upgrade would reach.
        Tooltip = LocalizationManager.Get("ui_strategic_improvements_details", title, Level + 1, descr, String.Empty, bonus, cost, howBuild, hints);
    }

    /// <summary>
    /// Adjacent resources with equal costs share one number. With costs 10 and 10 and modifier 1 on
    /// plain land with Decentralization 1, the result is "-10" followed by both icon tags. lastCost
    /// starts at float.MaxValue, so the first entry always prints its number.
    /// </summary>
    public String ToCostText(String sign = "-", float modifier = 1)
    {
        StringBuilder stb = new StringBuilder();
        float lastCost = float.MaxValue;
        foreach (var item in Cost)
        {
            float cost = modifier * item.Value * GetCostModifierByLand() * Decentralization;
            if (cost == lastCost)
            {
                stb.Append(String.Format(" <icon={0}/>", Consts.Resource.ResourceToIcon[item.Key]));
            }
            else
            {
                stb.Append(sign);
                stb.Append(cost.ToString("0.#"));
                stb.Append(String.Format(" <icon={0}/>", Consts.Resource.ResourceToIcon[item.Key]));
            }

            lastCost = cost;
        }

        return stb.ToString();
    }
}
