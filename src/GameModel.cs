/*
 * Holds the whole state of one game: player and city details, turn counters, config lists loaded
 * at game start, both maps, event bookkeeping and the saved random state. GameModelProvider builds
 * it for a new game and writes it to save JSON with type names, so its public fields make up the
 * save file. The constructor gives most lists and dictionaries empty values; Directions, both
 * maps, populationConsumption and CurrentBuilding stay null until set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameModel : Model
{
    public string Username;
    public string SocialIcon;
    public string CityName;

    public int Year;
    public int Turn;
    /// <summary>
    /// The starting value also seeds populationConsumption.Consumption, so worker consumption
    /// begins equal to population.
    /// </summary>
    public int Population;
    public float Nilometer;
    public float RiotChance;
    public float RaidChance;
    public bool ShowRiotAndRaid;
    public int PopulationLimit;

    //Configs:
    public List<Region> Regions;
    public List<Cult> Cults;
    public List<Direction> Directions;
    public List<CultResource> CultResources;
    public List<Resource> Resources;
    public List<StrategicResource> StrategicResources;
    public List<Tech> Techs;
    /// <summary>
    /// Carried over from the previous model on a new game, and loaded from config only for the
    /// first game.
    /// </summary>
    public List<StartBonus> Bonuses;
    /// <summary>
    /// Game-mode options; the Selected flags of micromanagement_construction and mode_ufo choose
    /// which improvement and tech configs load.
    /// </summary>
    public List<StartBonus> GameParams;
    public List<TaskAssets> TaskAssets;
    public List<Travel> Travels;
    public LazyEventDictionary AllEvents;
    public List<String> ActiveEvents;
    public List<Society> Societies;
    public List<Society> FakeSocieties;
    public List<Society> RemovedSocieties;
    public List<SocietyRelationshipInfo> SocietyRelationships;
    public List<Wonder> DefaultWonders;
    public List<Wonder> UserWonders;
    public List<WonderForm> WonderForms;
    public List<WonderSize> WonderSizes;
    public List<WonderGallery> WonderGalleries;
    public List<WonderFinish> WonderFinishes;
    public List<ArchitectFeature> ArchitectFeatures;
    public List<Improvement> Improvements;
    public List<CultAction> CultActions;
    public List<StrategicImprovement> StrategicImprovements;
    public List<StrategicImprovementUpgrade> StrategicImprovementUpgrades;
    public Dictionary<string, ImprovementModifiers> ImprovementModifiers;
    //Major runtime containers:
    public Map Egypt;
    public Map City;
    /// <summary>
    /// Workers consumption source, tied to this model's ID when a new game starts.
    /// </summary>
    public Source populationConsumption;
    public BuildingTask CurrentBuilding;
    public List<String> WasRun;
    public List<string> WasEnded;
    //Misc, for Events:
    public List<EventIcon> NotificationIcons;
    public List<EventIcon> EventIcons;
    public UIModel UIState;
    public bool IsTutorialOn;
    public List<string> SocietyFirstContacted;
    public int SocietyFirstContactedTurn;
    public int LastWarEndedTurn;

    /// <summary>
    /// Copy of UnityEngine.Random.state, taken just before each serialization.
    /// </summary>
    public UnityEngine.Random.State RandomState;

    public float AncestorsOblivionBuff;
    public int AncestorsOblivionTriggeredCounter;

    public bool IsPlayerAttackedSociety;
    public int PlayerAttackedSocietiesCount;

    public Dictionary<string, int> LockedProductionEgyptCells;
    /// <summary>
    /// Set from the global config version when a new game starts.
    /// </summary>
    public string GameVersion;

    /// <summary>
    /// Kept across new games; each concept's Unlocked flag and Year are refreshed from global state
    /// at game start.
    /// </summary>
    public List<GalleryConcept> GalleryConcepts;

    public GameModel() {
        ShowRiotAndRaid = false;
        // Configs:
        Resources = new List<Resource>();
        StrategicResources = new List<StrategicResource>();
        ActiveEvents = new List<string>();
        AllEvents = new LazyEventDictionary();
        CultResources = new List<CultResource>();
        Techs = new List<Tech>();
        Cults = new List<Cult>();
        Regions = new List<Region>();
        WasRun = new List<string>();
        WasEnded = new List<string>();
        Travels = new List<Travel>();
        Societies = new List<Society> ();
        FakeSocieties = new List<Society> ();
        RemovedSocieties = new List<Society> ();
        SocietyRelationships = new List<SocietyRelationshipInfo>();
        DefaultWonders = new List<Wonder>();
        UserWonders = new List<Wonder>();
        WonderForms = new List<WonderForm>();
        WonderSizes = new List<WonderSize>();
        WonderGalleries = new List<WonderGallery>();
        WonderFinishes = new List<WonderFinish>();
        ArchitectFeatures = new List<ArchitectFeature> ();
        Improvements = new List<Improvement>();
        Bonuses = new List<StartBonus>();
        GameParams = new List<StartBonus>();
        NotificationIcons = new List<EventIcon>();
        EventIcons = new List<EventIcon>();
        TaskAssets = new List<TaskAssets>();
        CultActions = new List<CultAction>();
        StrategicImprovements = new List<StrategicImprovement>();
        StrategicImprovementUpgrades = new List<StrategicImprovementUpgrade>();

        UIState = new UIModel();
        SocietyFirstContacted = new List<string>();
        ImprovementModifiers = new Dictionary<string, ImprovementModifiers>();
        LockedProductionEgyptCells = new Dictionary<string, int>();
        GalleryConcepts = new List<GalleryConcept>();
    }
}
