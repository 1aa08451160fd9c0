/*
 * Wraps an upgrade of a strategic improvement on a cell, exposing its bonuses, ids and percent,
 * and builds a localized tooltip from them. For the "capital" upgrade the tooltip uses a
 * percent-based text and the upgrade stays inactive until the MenesProjects event has ended.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class StrategicImprovementUpgradeContext : Context
{
    readonly public StrategicImprovementUpgrade Upgrade;

    private readonly CellContext _cell;

    public StrategicImprovementUpgradeContext(StrategicImprovementUpgrade model, CellContext cell)
    {
        Upgrade = model;
        _cell = cell;
    }

    public override Guid ModelID()
    {
        return Upgrade.ModelID;
    }

    public Dictionary<String, float> Bonuses { get { return Upgrade.Bonuses; } }
    public String Id { get { return Upgrade.Id; } }
    public String IconId { get { return Upgrade.IconId; } }
    public String StrategicImprovementId { get { return Upgrade.StrategicImprovementId; } }
    public Int32 Percent { get { return Upgrade.Percent; } }

    [ReflectionCompare.DoNotCompare]
    public String Tooltip
    {
        get
        {
            // Each bonus becomes "+value" with up to two decimals followed by the resource's icon
            // tag, joined with spaces.
            String bonus = String.Join(" ", Bonuses.Select(x => String.Format("+{0} <icon={1}/>", x.Value.ToString("0.##"), Consts.Resource.ResourceToIcon[x.Key])).ToArray());
            String bonusText = LocalizationManager.Get("strategic_imptovement_upgrade_bonus_text", bonus);

            // The capital upgrade replaces the resource list with its percent text.
            if (Id == "capital")
                bonusText = LocalizationManager.Get("strategic_imptovement_upgrade_capital_bonus", Percent);

            return LocalizationManager.Get("strategic_improvement_upgrade_tooltip", Title, Desctiption, bonusText);
        }
    }

    String Title { get { return LocalizationManager.Get("strategic_imptovement_upgrade_" + Id); } }
    String Desctiption { get { return LocalizationManager.Get("strategic_imptovement_upgrade_" + Id + "_descr"); } }
    String Bonus { get { return LocalizationManager.Get("strategic_imptovement_upgrade_" + Id + "_bonus", Percent); } }

    /// <summary>
    /// Every upgrade other than "capital" is always active; the capital becomes active only once
    /// the MenesProjects event reports IsEnd.
    /// </summary>
    public bool Active { get { return Id != "capital" || GameContext.Current.Events["MenesProjects"].IsEnd; } }
}
