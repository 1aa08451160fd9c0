/*
 * Owns the one current GameModel and the ways to create it: a new game built from config files, or
 * a save string that is type-checked and then deserialized. Both paths first call ClearGameState,
 * which resets the shared Model ID registry and other static state. A new game loads both maps
 * synchronously unless LoadMapsAsync is set; then City and Egypt stay null until
 * InitializeMapsAsync has run as a coroutine, and AllMapLoaded turns true once both are parsed.
 * Saving records the random state and writes JSON with full type names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using System.IO;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Linq;
using System.Reflection;
using System.Linq;
using System.Runtime.Serialization.Formatters;

public class GameModelProvider
{
	private static GameModel gameModel = null;
    public static bool LoadMapsAsync = false;
    /// <summary>
    /// Maps parsed by the async loader so far, 0 to 2; both loaders reset it to zero.
    /// </summary>
    public static int LoadedMaps = 0;

    /// <summary>
    /// Also searches non-public instance members, so private fields and private setters take part
    /// in save and load.
    /// </summary>
    static DefaultContractResolver dcr = new DefaultContractResolver()
    {
        //Defaults are BindingFlags.Instance | BindingFlags.Public
        DefaultMembersSearchFlags = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public
    };

    static JsonSerializerSettings _serializerSettings = null;
    /// <summary>
    /// Created on first use and reused. TypeNameHandling.All writes a $type entry for every object,
    /// so a value held in a base-class field comes back as its real class.
    /// </summary>
    static JsonSerializerSettings serializerSettings
    {
        get
        {
            if(_serializerSettings == null)
            {
                _serializerSettings = new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.All,
                    ContractResolver = dcr
                };
            }
            return _serializerSettings;
        }
    }
	
	/// <summary>
	/// A previous model, if any, passes on its bonuses, tutorial flag, gallery concepts and
	/// matching game-param selections; otherwise bonuses and concepts come from config.
	/// </summary>
	public static void InstantiateNewGame() {
        ClearGameState();
		List<StartBonus> bonuses;

        var configGameParams = Config.LoadGameParams();
		var isTutorialOn = false;
		List<GalleryConcept> galleryConcepts;

        if (gameModel != null) {
            bonuses = gameModel.Bonuses;
            gameModel.GameParams.ForEach(prevGameParam =>
            {
                // Example: if the old mode_ufo was selected and the fresh config also lists
                // mode_ufo, the new entry becomes selected; old params absent from the config are
                // dropped.
                var configGameParam = configGameParams.FirstOrDefault(gp => gp.ID == prevGameParam.ID);
                if (configGameParam != null)
                {
                    configGameParam.Selected = prevGameParam.Selected;
                }
            });
			isTutorialOn = gameModel.IsTutorialOn;
			galleryConcepts = gameModel.GalleryConcepts;
        } else {
			galleryConcepts = Config.LoadGalleryConcepts();
			bonuses = Config.LoadBonuses();
        }

		gameModel = new GameModel();

		gameModel.CityName = LocalizationManager.Get(GlobalConfig.Instance.CityName);
        gameModel.Username = GlobalState.Instance.LastUsername;
		gameModel.Turn = GlobalConfig.Instance.StartTurn;
		gameModel.Year = GlobalConfig.Instance.StartYear;
		gameModel.Nilometer = GlobalConfig.Instance.NilometerLevel;
        gameModel.PopulationLimit = GlobalConfig.Instance.PopulationLimit;
		gameModel.RiotChance = GlobalConfig.Instance.RiotChance;
		gameModel.RaidChance = GlobalConfig.Instance.RaidChance;
		gameModel.Population = GlobalConfig.Instance.Population;
		gameModel.SocialIcon = GlobalConfig.Instance.DefaultSocialIcon;
		gameModel.Resources = Config.LoadResources();
        gameModel.Societies = Config.LoadSocieties();
        gameModel.SocietyRelationships = Config.LoadSocietyRelationships();
        gameModel.DefaultWonders = Config.LoadDefaultWonders();
        gameModel.WonderForms = Config.LoadWonderForms();
        gameModel.WonderSizes = Config.LoadWonderSizes();
        gameModel.WonderGalleries = Config.LoadWonderGalleries();
        gameModel.WonderFinishes = Config.LoadWonderFinishes();
        gameModel.ArchitectFeatures = Config.LoadArchitectFeatures();
        // Must be set before LoadImprovements and LoadTeches, which read these selections to
        // choose config postfixes.
        gameModel.GameParams = configGameParams;
        LoadImprovements(gameModel);
		gameModel.StrategicResources = Config.LoadStrategicResources();
		gameModel.CultResources = Config.LoadCultResources();
        LoadTeches(gameModel);
		gameModel.Cults = Config.LoadCults();
		gameModel.Directions = Config.LoadDirections();
		gameModel.Regions = Config.LoadRegions();
		gameModel.Travels = Config.LoadTravels();
		gameModel.GalleryConcepts = galleryConcepts;
		gameModel.Bonuses = bonuses;
		gameModel.IsTutorialOn = isTutorialOn;
		gameModel.TaskAssets = Config.LoadTaskAssets();
		gameModel.CultActions = Config.LoadCultActions();
        gameModel.StrategicImprovements = Config.LoadStrategicImprovements();
        gameModel.StrategicImprovementUpgrades = Config.LoadStrategicImprovementUpgrades();
        gameModel.populationConsumption = new Source(gameModel.ModelID, "workers");
        gameModel.populationConsumption.Consumption = gameModel.Population;
		gameModel.GameVersion = GlobalConfig.Instance.Version;

		// Each concept's unlock flag and year are copied from global state on every new game.
		foreach (var gallaryConcepts in gameModel.GalleryConcepts) {
			gallaryConcepts.Unlocked = GlobalState.Instance.GetConcept(gallaryConcepts.Id);
			gallaryConcepts.Year = GlobalState.Instance.GetConceptYear(gallaryConcepts.Id);
		}

        if (!GameModelProvider.LoadMapsAsync)
            InitializeMaps();
	}

    public static bool AllMapLoaded
    {
        get { return GameModelProvider.LoadedMaps == 2; }
    }

    /// <summary>
    /// Loads the city map, then the Egypt map, with Resources.LoadAsync, yielding one frame at a
    /// time until each request is done. After each parse it counts the map, forces a collection and
    /// unloads the text asset before the next load; resource slots are added once both maps exist.
    /// </summary>
    public static IEnumerator InitializeMapsAsync()
    {
        GameModelProvider.LoadedMaps = 0;

        ResourceRequest request = Resources.LoadAsync<TextAsset>(Path.Combine(Config.MAPS_FOLDER, GlobalConfig.Instance.CityMap));

        while(!request.isDone)
            yield return null;

        gameModel.City = JsonConvert.DeserializeObject<Map>((request.asset as TextAsset).text);
        GameModelProvider.LoadedMaps++;
        GC.Collect();
        Resources.UnloadAsset(request.asset);

        request = Resources.LoadAsync<TextAsset>(Path.Combine(Config.MAPS_FOLDER, GlobalConfig.Instance.EgyptMap));

        while(!request.isDone)
            yield return null;

        gameModel.Egypt = JsonConvert.DeserializeObject<Map>((request.asset as TextAsset).text);
        GameModelProvider.LoadedMaps++;
        GC.Collect();
        Resources.UnloadAsset(request.asset);

        GenerateResources(gameModel.City.Cells);
        GenerateResources(gameModel.Egypt.Cells);
        GenerateCults(gameModel.City.Cells);
        GenerateCults(gameModel.Egypt.Cells);
    }

	public static void InitializeMaps()
	{
        GameModelProvider.LoadedMaps = 0;

		Map cityMap = Config.LoadMap(GlobalConfig.Instance.CityMap);
		
		gameModel.City = cityMap;
		
		
		Map egyptMap = Config.LoadMap(GlobalConfig.Instance.EgyptMap);
		gameModel.Egypt = egyptMap;
		
		GenerateResources(gameModel.City.Cells);
		GenerateResources(gameModel.Egypt.Cells);
		GenerateCults(gameModel.City.Cells);
		GenerateCults(gameModel.Egypt.Cells);
		
        Resources.UnloadUnusedAssets();
	}

	private static void GenerateCults(List<Cell> cells) {
    }
	
	/// <summary>
	/// Adds one CellResource at productivity 0 for each configured resource the cell lacks, so a
	/// second call adds nothing. Example: with resources food and stone, a cell holding only stone
	/// gains a food entry at 0.
	/// </summary>
	private static void GenerateResources(List<Cell> cells) {
		foreach (Cell cell in cells) {		
			foreach (Resource r in gameModel.Resources) {
                if (cell.CellResources.Find(cr => cr.ResourceId.Equals(r.ID)) != null) continue;
                cell.CellResources.Add(new CellResource(r.ID, 0));
			}
		}
	}

    /// <summary>
    /// Requires a model; the Unity random state is stored in it before writing.
    /// </summary>
    public static string SerializeGameModel()
    {
        gameModel.RandomState = UnityEngine.Random.state;
        return JsonConvert.SerializeObject(gameModel, serializerSettings);
    }

    /// <summary>
    /// Clears state, then throws before deserializing if any $type in the save is outside the allow
    /// list.
    /// </summary>
    public static void IstantiateWith(string json_data)
    {
        ClearGameState();
        EnsureSaveGameTypes(json_data);
        gameModel = JsonConvert.DeserializeObject<GameModel>(json_data, serializerSettings);

        // Both maps must be present in the save.
        foreach (Cell cell in Enumerable.Concat(gameModel.City.Cells, gameModel.Egypt.Cells))
        {
            if (!string.IsNullOrEmpty(cell.TerrainId))
            {
                cell.TerrainNotInSync = true;
            }
        }

	}

    /// <summary>
    /// Walks every $type property holding a string, splits the name into type and assembly at the
    /// first top-level comma, and binds it with Json.NET's default binder; a name that cannot be
    /// bound or fails IsSaveGameType ends in an exception. A root that is a bare value is skipped.
    /// </summary>
    private static void EnsureSaveGameTypes(string json_data)
    {
        var root = JToken.Parse(json_data) as JContainer;
        if (root == null)
            return;

        var binder = new DefaultSerializationBinder();
        foreach (var property in root.Descendants().OfType<JProperty>())
        {
            if (property.Name != "$type" || property.Value.Type != JTokenType.String)
                continue;

            var typeName = (string)property.Value;
            var delimiter = FindAssemblyDelimiter(typeName);
            Type type = delimiter < 0
                ? binder.BindToType(null, typeName.Trim())
                : binder.BindToType(typeName.Substring(delimiter + 1).Trim(), typeName.Substring(0, delimiter).Trim());

            if (!IsSaveGameType(type))
                throw new JsonSerializationException("Type is not allowed in save data: " + typeName);
        }
    }

    /// <summary>
    /// Returns the index of the first comma outside square brackets, or -1. Example: in
    /// "List`1[[Cell, A]], B" the comma inside the brackets sits at depth 2 and is ignored, so the
    /// split falls before B.
    /// </summary>
    private static int FindAssemblyDelimiter(string typeName)
    {
        int depth = 0;
        for (int i = 0; i < typeName.Length; i++)
        {
            char c = typeName[i];
            if (c == '[') depth++;
            else if (c == ']') depth--;
            else if (c == ',' && depth == 0) return i;
        }
        return -1;
    }

    /// <summary>
    /// Allow-list: the game's own assembly, models, events, object, basic value types, generic collections
    /// and UnityEngine structs. Arrays and closed generics are checked element by element.
    /// </summary>
    private static bool IsSaveGameType(Type type)
    {
        if (type == null)
            return false;
        if (type.IsArray)
            return IsSaveGameType(type.GetElementType());
        // A closed generic passes only if its open definition and each argument pass;
        // Dictionary<string, Cell> checks Dictionary`2, string and Cell.
        if (type.IsGenericType && !type.IsGenericTypeDefinition)
            return IsSaveGameType(type.GetGenericTypeDefinition()) && type.GetGenericArguments().All(IsSaveGameType);
        if (type.Assembly == typeof(GameModel).Assembly || typeof(Model).IsAssignableFrom(type) || typeof(GameEvent).IsAssignableFrom(type))
            return true;
        // Nullable<> here admits the open definition, so Nullable<int> passes through the generic
        // branch above.
        if (type.IsPrimitive || type.IsEnum || type == typeof(object) || type == typeof(string) || type == typeof(Guid) || type == typeof(decimal)
            || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Nullable<>))
            return true;
        if (type.Namespace == "System.Collections.Generic")
            return true;
        return type.IsValueType && type.Namespace != null && type.Namespace.StartsWith("UnityEngine");
    }

    /// <summary>
    /// Resets static state shared across games, including the event controller, contexts, the Model
    /// registry, combat, globals and object pools, then forces a full collection. Model.Flush sets
    /// each registered model's ID to Guid.Empty, so old models no longer resolve by ID.
    /// </summary>
    private static void ClearGameState()
    {
        if (GameEventController.Instance != null)
        {
            GameEventController.Instance.Flush();
        }
        ResourceContext.Flush();
        BuildingContext.Flush();
        CellContext.Flush();
        TechContext.Flush();
        Context.Flush();
        Model.Flush();
        GameEventProvider.Flush();
        CombatController.Flush();

        Global.Flush();
        GameEventProvider.InitEventSystem();

        PrefabFabrica.ClearPool();

        EffectIconAreaViewGui.LeftIconsPool.Clear();
        EffectIconAreaViewGui.RightIconsPool.Clear();
        IconsRichText.IconsPool.Clear();

        GC.Collect(3, GCCollectionMode.Forced);
    }

    public static GameModel GetGameModel()
    {
        if (gameModel == null)
        {
            InstantiateNewGame();
        }

        return gameModel;
    }

    /// <summary>
    /// Replaces only the improvement and tech lists after the GameParams selections change.
    /// </summary>
    public static GameModel ReloadConfigsByGameParams()
    {
        LoadImprovements(gameModel);
        LoadTeches(gameModel);
        return gameModel;
    }

    private static void LoadImprovements(GameModel model)
    {
        // A selected micromanagement_construction passes the postfix _micromanagement_construction
        // to Config.LoadImprovements, otherwise an empty one; the param must be present in
        // GameParams.
        var onDistrictManagement = model.GameParams.FirstOrDefault(p => p.ID == "micromanagement_construction").Selected;
        var improvementsPostfix = onDistrictManagement ? "_micromanagement_construction" : string.Empty;
        model.Improvements = Config.LoadImprovements(improvementsPostfix);
    }

    private static void LoadTeches(GameModel model)
    {
        // Same scheme for techs: a selected mode_ufo picks the _alternative postfix.
        var onUfo = model.GameParams.FirstOrDefault(p => p.ID == "mode_ufo").Selected;
        var techPostfix = onUfo ? "_alternative" : string.Empty;
        model.Techs = Config.LoadTechs(techPostfix);
    }
}
