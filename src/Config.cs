/*
 * Reads JSON text assets from Unity Resources folders and turns them into game data with
 * Newtonsoft.Json. Most loaders pass a file name to LoadObject, which loads config/<name>,
 * deserializes it into the requested type and unloads the asset. LoadSourceTypes and LoadMap do
 * the same load-parse-unload steps themselves. The first registers each entry with SourceType, and
 * the second reads from the maps folder and counts loaded maps. Each call deserializes again and
 * returns a new object, since nothing is cached here.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

using System.IO;
using Newtonsoft.Json.Linq;
using Object = UnityEngine.Object;

/*
 * Utility class to load static configuration
 **/
public class Config
{

    /// <summary>
    /// Prefix for every LoadObject path. Resources paths are relative to a Resources folder and
    /// carry no file extension.
    /// </summary>
    private static string CONFIG_FOLDER = "config";
    /// <summary>
    /// Public and not readonly, so it can be changed from outside before LoadMap is called.
    /// </summary>
    public static string MAPS_FOLDER = "maps";

    //Load resources
    public static List<Resource> LoadResources()
    {
        return LoadObject<List<Resource>>("resources");
    }

    // Load resource source types
    public static void LoadSourceTypes()
    {
        // Loaded by an explicit path instead of through LoadObject, because the entries are handed
        // to SourceType rather than returned.
        TextAsset file = Resources.Load<TextAsset>("config/source_types");
        string json = file.text;
        List<STConfig> listSTConfig = JsonConvert.DeserializeObject<List<STConfig>>(json);
        foreach (STConfig stConfig in listSTConfig)
        {
            // Each entry is registered in file order with its ID, Description and OrderId. An
            // empty list registers nothing.
            SourceType.Add (stConfig.ID, stConfig.Description, stConfig.OrderId);
        }
        // The JSON string was already read out, so unloading the TextAsset afterwards leaves the
        // parsed data intact.
        Resources.UnloadAsset (file);
    }

    // Load map for region
    public static Map LoadMap(string @map_file)
    {
        TextAsset file = Resources.Load<TextAsset>(Path.Combine(MAPS_FOLDER, @map_file));
        // A missing map asset leaves file null and this line throws, so the counter below is not
        // incremented.
        Map ret = JsonConvert.DeserializeObject<Map>(file.text);
        // Counted only after parsing succeeds.
        GameModelProvider.LoadedMaps++;
        Resources.UnloadAsset(file);

        return ret;
    }

    //Load Egypt travel parameters
    public static List<Travel> LoadTravels()
    {
        return LoadObject<List<Travel>>("travels");
    }

    //Load cheat buttons (debug only)
    public static List<CheatButton> LoadCheatButtons()
    {
        return LoadObject<List<CheatButton>>("cheat_buttons");
    }
    
    //Load turn and year map
    public static List<CalendarTurn> LoadTurnAndYearMap()
    {
        return LoadObject<List<CalendarTurn>>("calendar");
    }

    //Load cult actions
    public static List<CultAction> LoadCultActions()
    {
        return LoadObject<List<CultAction>>("cult_actions");
    }

    //Load strategic resources
    public static List<StrategicResource> LoadStrategicResources()
    {
        return LoadObject<List<StrategicResource>>("strategic_resources");
    }

    //Load strategic improvements
    public static List<StrategicImprovement> LoadStrategicImprovements()
    {
        
            return LoadObject<List<StrategicImprovement>>("strategic_improvements");
    }

    public static List<StrategicImprovementUpgrade> LoadStrategicImprovementUpgrades()
    {

        return LoadObject<List<StrategicImprovementUpgrade>>("strategic_improvement_upgrades");
    }


    //Load societies
    public static List<Society> LoadSocieties()
    {
        return LoadObject<List<Society>>("societies");
    }

    // load societies info
    public static List<SocietyInfo> LoadSocietiesInfos()
    {
        return LoadObject<List<SocietyInfo>>("societiesInfos");
    }

    public static List<Race> LoadRaces()
    {
        return LoadObject<List<Race>>("races");
    }

    public static List<Region> LoadRegions()
    {
        return LoadObject<List<Region>>("regions");
    }

    //Load society cults
    public static List<SocietyCult> LoadSocietyCults()
    {
        return LoadObject<List<SocietyCult>>("society_cults");
    }

    public static List<SocietyActivity> LoadSocietyActivities()
    {
        return LoadObject<List<SocietyActivity>>("society_activities");
    }
    
    public static List<SocietyRelationshipInfo> LoadSocietyRelationships()
    {
        return LoadObject<List<SocietyRelationshipInfo>>("society_relationships");
    }

    public static List<WonderForm> LoadWonderForms()
    {
        return LoadObject<List<WonderForm>>("wonder_forms");
    }

    public static List<WonderSize> LoadWonderSizes()
    {
        return LoadObject<List<WonderSize>>("wonder_sizes");
    }

    public static List<WonderGallery> LoadWonderGalleries()
    {
        return LoadObject<List<WonderGallery>>("wonder_galleries");
    }

    public static List<WonderFinish> LoadWonderFinishes()
    {
        return LoadObject<List<WonderFinish>>("wonder_finishes");
    }

    public static List<ArchitectFeature> LoadArchitectFeatures()
    {
        return LoadObject<List<ArchitectFeature>>("architect_features");
    }

    //Load default wonders
    public static List<Wonder> LoadDefaultWonders()
    {
        return LoadObject<List<Wonder>>("wonders");
    }

    //Load Cult resouces
    public static List<CultResource> LoadCultResources()
    {
        return LoadObject<List<CultResource>>("cult_resources");
    }

    //Load faction improvement map
    public static List<Improvement> LoadImprovements(string postFix = "")
    {
        // An empty postFix loads config/improvements. A postFix such as _ai would load
        // config/improvements_ai.
        string config = "improvements" + postFix;

        return LoadObject<List<Improvement>>(config);
    }


    //Load cell land type
    public static List<CellLandType> LoadCellLandTypes()
    {
        return LoadObject<List<CellLandType>>("cell_lands");
    }

    //Load cell landscape
    public static List<CellLandscape> LoadCellLandscapes()
    {
        return LoadObject<List<CellLandscape>>("cell_landscapes");
    }

    //Load cell_connections
    public static List<CellConnection> LoadCellConnections()
    {
        return LoadObject<List<CellConnection>>("cell_connections");
    }

    //Load ability assets
    public static List<AbilityAssets> LoadAbilityAssets()
    {
        return LoadObject<List<AbilityAssets>>("ability_assets");
    }

    //Load task assets
    public static List<TaskAssets> LoadTaskAssets()
    {
        return LoadObject<List<TaskAssets>>("task_assets");
    }

    //Load cults
    public static List<Cult> LoadCults()
    {
        return LoadObject<List<Cult>>("cults");
    }

    //Load buildings
    public static List<Building> LoadBuildings()
    {
        return LoadObject<List<Building>>("buildings");
    }

    //Load technologies
    public static List<Tech> LoadTechs(string postfix)
    {
        // String concatenation treats a null postfix as empty, which gives technologies.
        return LoadObject<List<Tech>>("technologies" + postfix);
    }

    public static List<Direction> LoadDirections()
    {
        return LoadObject<List<Direction>>("directions");
    }

    // load global.json
    public static GlobalConfig LoadGlobalConfig()
    {
        return LoadObject<GlobalConfig>("global");
    }

    public static List<StartBonus> LoadBonuses()
    {
        return LoadObject<List<StartBonus>>("bonuses");
    }

    /// <summary>
    /// Same element type as LoadBonuses, but read from game_params.
    /// </summary>
    public static List<StartBonus> LoadGameParams()
    {
        return LoadObject<List<StartBonus>>("game_params");
    }

    public static List<GalleryConcept> LoadGalleryConcepts()
    {
        return LoadObject<List<GalleryConcept>>("gallery_concepts");
    }

    public static List<AuthorsElement> LoadAuthors()
    {
        return LoadObject<List<AuthorsElement>>("credits");
    }
    //Load object
    private static T LoadObject<T>(string filename)
    {
        T ret;
        // Path.Combine joins folder and name, so config and resources give config/resources.
        // Resources.Load returns null when no asset exists there, and the next line then throws.
        TextAsset file = Resources.Load<TextAsset>(Path.Combine(CONFIG_FOLDER, filename));
        string json = file.text;
        // JSON members that are absent keep the default values of the target type.
        ret = JsonConvert.DeserializeObject<T>(json);
        // Unloaded right after parsing, so the raw text asset is not kept in memory.
        Resources.UnloadAsset(file);

        return ret;
    }
}

/// <summary>
/// Row shape for source_types. The strings default to empty and OrderId to 0 when the JSON omits
/// them.
/// </summary>
internal class STConfig
{
	public string	ID				= string.Empty;
	public string	Description		= string.Empty;
	public int		OrderId;
}
