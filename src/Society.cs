/*
 * Runtime state of one society: population, army, cult, control type, relationships to other
 * societies, and battle and improvement tracking. The constructor starts the lists empty and
 * FindConnectedCellsDepth at 1; PopulationModifier defaults to 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class Society : Model
{
    public string Id;
    public string SocietyTemplateId;
	public List<string> Activities;
	public string CultId;
    public string OriginCultId;
    public int Population;
    public float PopulationModifier = 1;
	public float PopulationLimit;
	public int Army;
	public string OriginalCellId;
    public SocietyControlType ControlType;
	public bool CityMap;
	public bool ArmyIncrementLocked;

    public float ImprovementIndex;
    public float RemoveThicketIndex;
    public float PopulationLimitIncrement;
    public bool PlayerSociety;
    public bool EnemyUnion;
    public bool WasInBattle;
    public int WasInBattleTurn;
    public float AfterBattleArmyIncrement;
    public bool DiplomacyBlocked;
    public float ImprovementProgress;

    public bool Remove;
    /// <summary>
    /// One entry per other society, holding the target ID and a value.
    /// </summary>
    public List<SocietyRelationship> Relationships;
    public List<string> AttackedCells;

    public bool NonColonized;
    public string ActivityId;
    public int FindConnectedCellsDepth;
    public List<string> BlockedRegions;

    public Society() {
        Activities = new List<string>();
        Relationships = new List<SocietyRelationship>();
        AttackedCells = new List<string>();
        FindConnectedCellsDepth = 1;
        BlockedRegions = new List<string>();
    }
}
