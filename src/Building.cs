/*
 * Data for a building placed on the map, and for its levels. Each constructor fills its own
 * collections, so a new Building has empty Levels and InitializationMap and a new level has four
 * empty lists. Arrows is never set here and stays null until assigned.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class Building : Model
{
    public string ID;
    public string ImageId;
    public int X;
    public int Y;
    public List<string> Arrows;
    public string Name;
    public string Description;

    public int CurrentLevel;
    public List<BuildingLevel> Levels;

    /// <summary>
    /// Values are stored as plain objects, so a reader must cast each one to the type it expects.
    /// </summary>
    public Dictionary<string, object> InitializationMap;

    public Building()
    {
        Levels = new List<BuildingLevel>();
        InitializationMap = new Dictionary<string, object>();
    }
}

public class BuildingLevel
{
    public string ID;
    /// <summary>
    /// BuildedCells is kept apart from Cells, and the level has its own Builded flag next to it.
    /// </summary>
    public List<string> BuildedCells;
    public List<string> Cells;
    public List<string> RequiredBuildings;
    public List<string> RequiredTechs;
    public bool IsRequiredEvent;
    public string RequiredText;
    public string Animation;

    public int Capacity;
    public float Price;
    public int Complexity;

    public string BonusDescription;

    public bool Builded;
    public string EventId;

    public BuildingLevel()
    {
        Cells = new List<string>();
        BuildedCells = new List<string>();
        RequiredBuildings = new List<string>();
        RequiredTechs = new List<string>();
    }
}
