/*
 * Data types for the map. They cover the cell model with its resources, tasks, improvements and
 * border points, and the land type and landscape definitions. They also cover terrain chunks
 * stored with MessagePack integer keys, links between cells, a Point that copies to and from
 * Unity's Vector2, and the cell task model with its price and modifier fields. Constructors fill
 * collections and set multipliers to 1, so new or partly deserialized objects start with those
 * values instead of null or 0.
 */
using System;
using System.Collections.Generic;
using MessagePack;
using Newtonsoft.Json;

public class Cell : Model
{
    public string ID;
    public string LandTypeId;
    public string LandscapeId;

    public float X;
    public float Y;

    public bool IsExplored;
    public bool IsVisible;

    public string Direction;

    public int BaseCapacity;
    public int WorkersCount;

    public int MummiesCount;

    public string SocietyId;
    public bool SocietyOrigin;
    public int NpcAmount;

    public List<CellResource> CellResources;
    public List<CellTask> Tasks;

    public List<StrategicImprovement> StrategicImprovements;
    public List<StrategicImprovementUpgrade> StrategicImprovementUpgrades;
    public string StrategicImprovementsMapObjectId;

    public float BonusFromFortress;

    public List<Point> Borders;

    public string TerrainId;
    public bool TerrainNotInSync;

    public string TooltipText;
    public bool IsTooltipLocked;

    public float ProductivityModifier;
    public float PopulationModifier;

    public int FlatPlaceModifier;

    public int ThreatLevel;
    public int Population;

    public Guid ActiveEffectTaskId;

    /// <summary>
    /// Lists start empty. ProductivityModifier, PopulationModifier and BonusFromFortress start at 1
    /// rather than the type default of 0.
    /// </summary>
    public Cell()
    {
        CellResources = new List<CellResource>();
        Tasks = new List<CellTask>();
        StrategicImprovements = new List<StrategicImprovement>();
        StrategicImprovementUpgrades = new List<StrategicImprovementUpgrade>();
        Borders = new List<Point>();

        ProductivityModifier = 1;
        PopulationModifier = 1;

        ThreatLevel = 0;
        BonusFromFortress = 1.0f;
    }
}

public class CellLandType
{
    public string ID;
    public string Name;
    public string Description;
    public string IconId;
    public string WorkerBackground;
    public string WorkerAnimation;
    public string Sound;
    public string Activity;
    public int PopulationModifier;
    /// <summary>
    /// Starts as an empty array, so code reading Bonus can loop over it without a null check when
    /// no bonus is given.
    /// </summary>
    public ResourceAmount[] Bonus = new ResourceAmount[0];

    public CellLandType()
    {
    }
}

public class CellLandscape
{
    public string ID;
    public string Name;

    public CellLandscape()
    {
    }
}

/// <summary>
/// With integer Key attributes, MessagePack stores each field at its key's position in an array.
/// Changing or reusing a key breaks reading data that was written earlier.
/// </summary>
[Serializable]
[MessagePackObject]
public class TerrainInfo
{
    [Key(0)] public string TerrainId;
    [Key(1)] public int X;
    [Key(2)] public int Y;
    [Key(3)] public int Width;
    [Key(4)] public int Height;
    /// <summary>
    /// The maps default to zero-size arrays and the lists to empty lists, so a chunk without data
    /// still has non-null members.
    /// </summary>
    [Key(5)] public float[,,] AlphaMap = new float[0,0,0];
    [Key(6)] public float[,] HeightMap = new float[0,0];
    [Key(7)] public List<TreeInfo> Trees = new List<TreeInfo>();
    [Key(8)] public List<int[,]> Details = new List<int[,]>();
}

[Serializable]
[MessagePackObject]
public class TreeInfo
{
    /// <summary>
    /// Key numbers here continue from 11 instead of restarting at 0. They only have to stay the
    /// same between writing and reading.
    /// </summary>
    [Key(11)] public int PrototypeIndex;
    [Key(12)] public float X;
    [Key(13)] public float Y;
    [Key(14)] public float Height;
    [Key(15)] public float WidthScale;
    [Key(16)] public float HeightScale;
}

[Serializable]
[MessagePackObject]
public class MessagePackHelper
{
    /// <summary>
    /// Wraps every terrain chunk in one array, so a whole map is packed and unpacked as a single
    /// MessagePack object.
    /// </summary>
    [Key(17)]
    public TerrainInfo[] MapData;
}

public class CellConnection
{
    public string CellId;
    public string[] ConnectedCellIds;
    /// <summary>
    /// BlockedFrom defaults to an empty array. ConnectedCellIds has no default and stays null
    /// unless set.
    /// </summary>
    public string[] BlockedFrom = new string[0];
}

/// <summary>
/// A plain x/y pair of floats with a parameterless constructor, used for cell borders. It copies
/// its values from and to Unity's Vector2.
/// </summary>
public class Point
{
    public float x;
    public float y;

    public Point()
    {
        x = y = 0.0f;
    }

    public Point(UnityEngine.Vector2 v)
    {
        x = v.x;
        y = v.y;
    }

    /// <summary>
    /// Returns a new Vector2 struct on each call, so changing the result does not change this
    /// point.
    /// </summary>
    public UnityEngine.Vector2 Vector2()
    {
        return new UnityEngine.Vector2(x, y);
    }
}

public class CellTask : Model
{
    public bool CancelableWhenEmpty;

    public bool CancelableByImprovement;

    public int Capacity;
    public int Complexity;

    public int Progress;
    public int DeadlineTurn;

    public bool Endless;

    public bool UpkeepForWonder;

    // Tasks with a non-zero value are listed first on the cell view.
    public int PrimaryPriority;

    public bool Active;
    public bool Activated;
    public bool Visible;
    public bool TaskEffect;

    // Effect will work while construction
    public bool PassiveEffect;

    public string FinalEventId;
    public string FailEventId;
    public string CancelEventId;
    public string NotEnoughResourcesEventId;

    public string TaskIconId;
    public string TaskBackgroundId;
    public string TaskIconExtraText;


    public bool WorkerRequired;
    public string WorkerAnimationId;
    public string WorkerBackgroundId;

    public string MapObjectId;
    public bool MapObjectSingle;

    public string TerrainId;

    public string SocietyId;

    public string Name;
    public string Description;

    public string SourceTypeId;
    public string CalsatroId;

    public bool IsImprovement;
    public bool IsWonder;
    public bool IsStrategicResource;
    public bool StrategicResourceExplored;

    public int DevelopmentLevel;
    public float PassiveBonusModifier;

    public string StrategicResourceId;
    public float ExpeditionModifier;

    /// <summary>
    /// Note: don't modify this, use GC prices total multiplier instead
    /// </summary>
    public float ExpeditionBonusBuff;

    /// <summary>
    /// Fixed prices, workers and resources
    /// </summary>
    public float PriceModifier;

    /// <summary>
    /// Extra time, efficiency
    /// </summary>
    public float DurationModifier;

    /// <summary>
    /// Production speed, harvesting
    /// </summary>
    public float BonusModifier;

    public string TargetImprovementId;

    public string TutorialTooltipText;

    /// <summary>
    /// Both maps are keyed by string id. Each TaskPriceModifiers entry holds an additive part and a
    /// multiplicative part for one id.
    /// </summary>
    public Dictionary<string, float> Prices;
    public Dictionary<string, Source> Sources;

    public Dictionary<string, TaskPriceModifiers> PriceModifiers;
    public bool ImprovementPricesBlocked;
    public ModifierModifiers ModifierModifiers;


    /// <summary>
    /// These rule and ability lists are left out of JSON. After a load they hold the empty lists
    /// made by the constructor until code fills them again.
    /// </summary>
    [JsonIgnore]
    public List<TriggeredAbility> TriggeredAbilities;
    [JsonIgnore]
    public List<ActivatedAbility> ActivatedAbilities;
    [JsonIgnore]
    public List<TaskAssignRule> AssignRules;
    [JsonIgnore]
    public List<TaskCancelRule> CancelRules;
    [JsonIgnore]
    public List<TaskRemovedRule> RemovedRules;
  

    public CharacteristicCollection Characteristics;
    /// <summary>
    /// Not saved. The default lambda reads Description each time it is called, so it returns the
    /// current text, not the text at construction.
    /// </summary>
    [JsonIgnore]
    public System.Func<CellTaskContext, CellContext, string> DynamicText;
    public TaskTemplateSourceState TemplateSourceState;

    /// <summary>
    /// Not saved, so it is false again after every load.
    /// </summary>
    [JsonIgnore]
    public bool NotEnoughMinerals;

    /// <summary>
    /// Json.NET only sets fields present in the data. A task loaded without these fields keeps the
    /// defaults set here: multipliers at 1, DevelopmentLevel 1, and active, activated and visible
    /// set to true.
    /// </summary>
    public CellTask()
    {
        AssignRules = new List<TaskAssignRule>();
        CancelRules = new List<TaskCancelRule>();
        RemovedRules = new List<TaskRemovedRule>();
        Characteristics = new CharacteristicCollection();
        TriggeredAbilities = new List<TriggeredAbility>();
        ActivatedAbilities = new List<ActivatedAbility>();
        Sources = new Dictionary<string, Source>();
        Prices = new Dictionary<string, float>();
        PriceModifiers = new Dictionary<string, TaskPriceModifiers>();

        Progress = 0;
        Complexity = 0;

        Endless = false;
        TaskEffect = false;
        Active = true;

        IsImprovement = false;
        IsWonder = false;
        IsStrategicResource = false;
        DevelopmentLevel = 1;
        PassiveBonusModifier = 1.0f;
        ExpeditionModifier = 1.0f;
        Activated = true;

        Visible = true;

        DynamicText = (context, cellContext)=>
        {
            return Description;
        };

        PriceModifier = 1.0f;
        DurationModifier = 1.0f;
        BonusModifier = 1.0f;
        ExpeditionBonusBuff = 1.0f;
    }
}

/// <summary>
/// A new instance adds 0 and multiplies by 1, which leaves a value unchanged.
/// </summary>
public class TaskPriceModifiers
{
    public float AddModifier;
    public float MultiplyModifier = 1.0f;
}
