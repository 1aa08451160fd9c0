/*
 * Wraps the saved GameModel as live game state for the rest of the game. Its properties mostly
 * read and write the model, and setters that change visible state call NotifySubscribers. Init
 * must run first: it restores the random state and builds every lookup dictionary, the two maps
 * and the current building from the model and from Config, so most members fail on null before it
 * runs. NextTurn moves a turn forward in a fixed order that ends in AddTurn, which fires OnTurn.
 * Many values come from or go to the event map held by GameEventController, mainly its "Functions"
 * and "Globals" events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GameContext : Context
{
	[ReflectionCompare.DoNotCompare]
	private GameModel gameModel;

	[ReflectionCompare.DoNotCompare]
	private MapContext MapContext;

	/// <summary>
	/// Init assigns this the model's own list rather than a copy, so additions here also change the
	/// saved game.
	/// </summary>
	public List<string> SocietyFirstContacted;

	public ResourcesContext ResourcesContext;

	public List<GameEventContext> ActiveEvents;

	public Dictionary<string, CultContext> Cults;

	public Dictionary<string, CultResourceContext> CultResources;

	public Dictionary<string, DirectionContext> Directions;

	public Dictionary<string, TechContext> Techs;

	public Dictionary<string, BuildingContext> Buildings;

	/// <summary>
	/// Keyed by society id and built over gameModel.Societies, so it stays paired with the model's
	/// list; Init fills it through Sync.
	/// </summary>
	public Assets.Utils.ContextDictionary<string, SocietyContext, Society> Societies;

	/// <summary>
	/// Built in Init from gameModel.FakeSocieties. FindSociety does not search it.
	/// </summary>
	public global::System.Collections.Generic.Dictionary<string, SocietyContext> FakeSocieties;

	/// <summary>
	/// FindSociety checks this after Societies, so a society that has been removed can still be
	/// found by id.
	/// </summary>
	public global::System.Collections.Generic.Dictionary<string, SocietyContext> RemovedSocieties;

	public Dictionary<string, SocietyInfo> SocietiesInfos;

	public Dictionary<string, SocietyCultContext> SocietyCults;

	public Dictionary<string, SocietyActivity> SocietyActivities;

	public Dictionary<string, SocietyRelationshipInfo> SocietyRelationships;

	public Dictionary<string, Race> Races;

	public Dictionary<string, Wonder> DefaultWonders;

	public Dictionary<string, WonderForm> WonderForms;

	public Dictionary<string, WonderSize> WonderSizes;

	public Dictionary<string, WonderGallery> WonderGalleries;

	public Dictionary<string, WonderFinish> WonderFinishes;

	public Dictionary<string, ArchitectFeature> ArchitectFeatures;

	public Dictionary<string, TravelContext> Travels;

	public Dictionary<string, Improvement> Improvements;

	public Dictionary<string, StrategicResource> StrategicResources;

	public Dictionary<string, StartBonusContext> Bonuses;

	/// <summary>
	/// Holds StartBonus entries from gameModel.GameParams, wrapped the same way as Bonuses.
	/// </summary>
	public Dictionary<string, StartBonusContext> GameParams;

	public Dictionary<string, GalleryConceptContext> GalleryConcepts;

	public IconsContext EventIcons;

	public IconsContext NotificationIcons;

	public UIContext UIState;

	public Dictionary<string, CellLandType> CellLandTypes;

	public Dictionary<string, CellLandscape> CellLandscapes;

	public Dictionary<string, CellConnection> CellConnections;

	public Dictionary<string, AbilityAssets> AbilityAssets;

	public Dictionary<string, TaskAssets> TaskAssets;

	public Dictionary<string, Region> Regions;

	public Dictionary<string, CultActionContext> CultActions;

	public Dictionary<string, StrategicImprovement> StrategicImprovements;

	public Dictionary<string, StrategicImprovementUpgrade> StrategicImprovementUpgrades;

	public Dictionary<string, CheatButton> CheatButtons;

	[ReflectionCompare.DoNotCompare]
	public MapContext City;

	[ReflectionCompare.DoNotCompare]
	public MapContext Egypt;

	/// <summary>
	/// The building under construction, or null when none is. It is kept in step with
	/// gameModel.CurrentBuilding and is the one source added to the "production" resource.
	/// </summary>
	private BuildingTaskContext _currentBuilding;

	/// <summary>
	/// Only changed through SelectedCell, which notifies only when the value really changes.
	/// </summary>
	private CellContext _selectedCell;

	public GameContext()
	{
		// The model is fetched once here. Later loads must still go through Init to rebuild the
		// dictionaries.
		gameModel = GameModelProvider.GetGameModel();
	}

	/// <summary>
	/// Resolved through GameController on each access. FindCell and FindCellsWithSociety read their
	/// maps through this, not through this instance.
	/// </summary>
	public static GameContext Current => GameController.CurrentGameContext();

	[ReflectionCompare.DoNotCompare]
	public event UnityAction OnTurn;

	public override Guid ModelID()
	{
		return gameModel.ModelID;
	}

	public string SocialIcon
	{
		get
		{
			return gameModel.SocialIcon;
		}
		set
		{
			gameModel.SocialIcon = value;
			NotifySubscribers();
		}
	}

	public int SocietyFirstContactedTurn
	{
		get
		{
			return gameModel.SocietyFirstContactedTurn;
		}
		set
		{
			// Unlike most setters here, this one does not notify subscribers.
			gameModel.SocietyFirstContactedTurn = value;
		}
	}

	public bool IsTutorialOn => gameModel.IsTutorialOn;

	public string Username => gameModel.Username;

	public List<Wonder> UserWonders => gameModel.UserWonders;

	public int AncestorsOblivionTriggeredCounter
	{
		get
		{
			return gameModel.AncestorsOblivionTriggeredCounter;
		}
		set
		{
			gameModel.AncestorsOblivionTriggeredCounter = value;
		}
	}

	/// <summary>
	/// Null when no GameEventController exists. Members that index it without checking throw in
	/// that case; GetMaatConsumption and GetNextMaatConsumption check for it first.
	/// </summary>
	public global::LazyEventDictionary Events
	{
		get
		{
			if (GameEventController.Instance != null)
			{
				return GameEventController.Instance.Map;
			}
			return null;
		}
	}

	/// <summary>
	/// Uses the type's simple name as the key. It returns null if the stored event is not of type
	/// T.
	/// </summary>
	public T GetEvent<T>() where T : GameEvent
	{
		return Events[typeof(T).Name] as T;
	}

	public int Turn
	{
		get
		{
			return gameModel.Turn;
		}
		set
		{
			// Setting Turn directly skips the Year update and the OnTurn event that AddTurn
			// performs.
			gameModel.Turn = value;
			NotifySubscribers();
		}
	}

	public int Year => gameModel.Year;

	public string CityName => gameModel.CityName;

	/// <summary>
	/// Setting a value above PopulationLimit queues the overpopulation event once. The stored value
	/// is clamped at 0, and workers beyond the new population are taken off cells. Example: with 8
	/// busy workers, setting 5 releases 3 through ReleaseOneWorker.
	/// </summary>
	public int Population
	{
		get
		{
			return gameModel.Population;
		}
		set
		{
			// The check uses the raw value before clamping.
			if (value > PopulationLimit)
			{
				GameEventController.Instance.AddEventToQueueSingle("GeneralOverpopulation");
			}
			gameModel.Population = Mathf.Max(0, value);
			if (Population < BusyWorkers)
			{
				// BusyWorkers is read once here. Each ReleaseOneWorker call removes one worker
				// from the first city or Egypt cell that has any.
				int workersToRelease = BusyWorkers - Population;
				for (int i = 0; i < workersToRelease; i++)
				{
					ReleaseOneWorker();
				}
			}
			// Any population above 50 sets the global flag, whatever the limit is.
			if (gameModel.Population > 50)
			{
				Global.GlobalsEvent.RewardPopulationLimitFailed = true;
			}
			NotifySubscribers();
		}
	}

	/// <summary>
	/// Rounds the army resource's fractional count down, so 3.7 gives 3.
	/// </summary>
	public int Army => Mathf.FloorToInt(ResourcesContext["army"].Count);

	/// <summary>
	/// Half a point per idle person. With Population 10 and 4 busy workers this is 0.5 × 6 = 3.
	/// </summary>
	public float CultureFromIdlers => 0.5f * (Population - BusyWorkers);

	public bool IsPlayerAttackedSociety
	{
		get
		{
			return gameModel.IsPlayerAttackedSociety;
		}
		// Each assignment moves the counter, even if the value does not change. Setting true twice
		// and then false once leaves PlayerAttackedSocietiesCount at 1. All society cells are
		// refreshed after every set.
		set
		{
			gameModel.IsPlayerAttackedSociety = value;
			if (value)
			{
				gameModel.PlayerAttackedSocietiesCount++;
			}
			else
			{
				gameModel.PlayerAttackedSocietiesCount--;
			}
			SocietyController.Instance.UpdateAllSocietiesCells();
		}
	}

	public int PlayerAttackedSocietiesCount => gameModel.PlayerAttackedSocietiesCount;

	public int BusyWorkers => CountBusyWorkers();

	/// <summary>
	/// Sums workers on the current building and on every cell of both maps. It is recomputed on
	/// every BusyWorkers read, so loops should cache it.
	/// </summary>
	private int CountBusyWorkers()
	{
		int busyWorkers = 0;
		if (CurrentBuilding != null)
		{
			busyWorkers += CurrentBuilding.WorkersCount;
		}
		foreach (CellContext cell in City.Cells.Values)
		{
			busyWorkers += cell.WorkersCount;
		}
		foreach (CellContext cell in Egypt.Cells.Values)
		{
			busyWorkers += cell.WorkersCount;
		}
		return busyWorkers;
	}

	public float Nilometer
	{
		get
		{
			return gameModel.Nilometer;
		}
		set
		{
			gameModel.Nilometer = value;
			NotifySubscribers();
		}
	}

	public float RiotChance
	{
		get
		{
			return gameModel.RiotChance;
		}
		set
		{
			gameModel.RiotChance = value;
			NotifySubscribers();
		}
	}

	/// <summary>
	/// Adds to the model's event store only. It does not make the event active; AddActiveEvent does
	/// that.
	/// </summary>
	internal void AddEvent(GameEvent ne)
	{
		gameModel.AllEvents.Add(ne);
	}

	public float RaidChance
	{
		get
		{
			return gameModel.RaidChance;
		}
		set
		{
			gameModel.RaidChance = value;
			NotifySubscribers();
		}
	}

	public bool ShowRiotAndRaid
	{
		get
		{
			return gameModel.ShowRiotAndRaid;
		}
		set
		{
			gameModel.ShowRiotAndRaid = value;
			NotifySubscribers();
		}
	}

	public int PopulationLimit
	{
		get
		{
			return gameModel.PopulationLimit;
		}
		// Lowering the limit below the current population queues the overpopulation event through
		// RunEvent.
		set
		{
			gameModel.PopulationLimit = value;
			if (Population > value)
			{
				RunEvent("GeneralOverpopulation");
			}
			NotifySubscribers();
		}
	}

	/// <summary>
	/// Unlike FindCell, an id missing from the city falls through to a direct Egypt lookup rather
	/// than returning null.
	/// </summary>
	public CellContext GetCell(string cellId)
	{
		if (string.IsNullOrEmpty(cellId))
		{
			return null;
		}
		if (City.Cells.ContainsKey(cellId))
		{
			return City.Cells[cellId];
		}
		return Egypt.Cells[cellId];
	}

	public BuildingTaskContext CurrentBuilding => _currentBuilding;

	/// <summary>
	/// Does nothing while a building is in progress, so only one building task exists at a time.
	/// The new task's source feeds the "production" resource until it is completed or canceled.
	/// </summary>
	public void StartBuilding(BuildingLevel level)
	{
		if (CurrentBuilding != null)
		{
			return;
		}
		BuildingTask task = new BuildingTask
		{
			BuildingLevelId = level.ID
		};
		gameModel.CurrentBuilding = task;
		_currentBuilding = new BuildingTaskContext(task);
		ResourcesContext["production"].AddSource(CurrentBuilding.Source);
		NotifySubscribers();
	}

	/// <summary>
	/// Requires a current building. The event is queued first and then given the building id, which
	/// it reads when it runs.
	/// </summary>
	public void CancelCurrentBuilding()
	{
		RunEvent("!build_canceled");
		Events["!build_canceled"].Set("current_building_id", CurrentBuilding.Building.ID);
		ResourcesContext["production"].RemoveSource(CurrentBuilding.Source);
		gameModel.CurrentBuilding = null;
		_currentBuilding = null;
		NotifySubscribers();
	}

	private void TurnCurrentBuilding()
	{
		if (CurrentBuilding != null)
		{
			CurrentBuilding.Turn();
			NotifySubscribers();
		}
	}

	/// <summary>
	/// Completes the building once Progress reaches Complexity. The building's initialization
	/// values are copied into the level's event, and the event is queued on the level's first cell.
	/// The level is marked built and the building moves to its next level, then the production
	/// source is removed and the task cleared. Example: progress 12 with complexity 12 completes;
	/// 11 does not.
	/// </summary>
	public void CheckCurrentBuilding()
	{
		if (CurrentBuilding == null)
		{
			return;
		}
		if (CurrentBuilding.Progress >= CurrentBuilding.Complexity)
		{
			foreach (KeyValuePair<string, object> initValue in CurrentBuilding.Building.InitializationMap)
			{
				Events[CurrentBuilding.BuildingLevel.EventId].Set(initValue.Key, initValue.Value);
			}
			RunEvent(CurrentBuilding.BuildingLevel.EventId, FindCell(CurrentBuilding.BuildingLevel.Cells[0]));
			CurrentBuilding.BuildingLevel.Builded = true;
			CurrentBuilding.Building.NextLevel();
			// Production subscribers are notified before the source is removed.
			ResourceContext.ContextForResource("production").NotifySubscribers();
			ResourcesContext["production"].RemoveSource(CurrentBuilding.Source);
			gameModel.CurrentBuilding = null;
			_currentBuilding = null;
			NotifySubscribers();
		}
	}

	public CellContext SelectedCell
	{
		get
		{
			return _selectedCell;
		}
		set
		{
			if (_selectedCell != value)
			{
				_selectedCell = value;
				NotifySubscribers();
			}
		}
	}

	/// <summary>
	/// These values are computed by scripts in the "Functions" event through SafeCall, so they
	/// depend on that event being loaded.
	/// </summary>
	public int CitizensCount => Events["Functions"].SafeCall<int>("CitizensCount");

	public float WorkerFoodCost => Events["Functions"].SafeCall<float>("WorkerFoodCost");

	public float WorkerLuxuryCost => Events["Functions"].SafeCall<float>("WorkerLuxuryCost");

	/// <summary>
	/// Half the food cost, rounded down: a cost of 5 gives 2.
	/// </summary>
	public float WorkerFoodFromKill => Mathf.FloorToInt(WorkerFoodCost / 2f);

	public float ImprovementCostDiscount => Events["Globals"].Get<float>("ImprovementCostDiscount");

	public float TempleBonusModifier => Events["Globals"].Get<float>("TempleBonusModifier");

	public float ArmyConsumptionDiscount => Events["Globals"].Get<float>("BarracksDiscount");

	public float WonderCostDiscount => Events["Globals"].Get<float>("WonderDiscount");

	public float WonderBonus => Events["Globals"].Get<float>("WonderBonus");

	public float TempleCostDiscount => Events["Globals"].Get<float>("TempleCostDiscount");

	public int SethProtectAmount => Events["Globals"].Get<int>("SethProtectAmount");

	public int CurrentDynasty => Events["Functions"].SafeCall<int>("GetCurrentDynasty");

	public float EconomyArmyConsumption
	{
		get
		{
			return Events["Globals"].Get<float>("EconomyArmyConsumption");
		}
		set
		{
			Events["Globals"].Set("EconomyArmyConsumption", value);
		}
	}

	public int LastWarEndedTurn
	{
		get
		{
			return gameModel.LastWarEndedTurn;
		}
		set
		{
			gameModel.LastWarEndedTurn = value;
		}
	}

	/// <summary>
	/// Order matters here. ResourcesContext must exist before the current building re-adds its
	/// production source. ActiveEvents are looked up by id in gameModel.AllEvents. Every
	/// Dictionary.Add throws on a duplicate id, so the model and the config lists must hold unique
	/// ids.
	/// </summary>
	public void Init()
	{
		// Restores the saved Unity random state so random draws continue from where the saved game
		// left them.
		UnityEngine.Random.state = gameModel.RandomState;
		ResourcesContext = new ResourcesContext();
		foreach (Resource resource in gameModel.Resources)
		{
			ResourcesContext.AddResourceContext(new ResourceContext(resource));
		}
		Races = new global::System.Collections.Generic.Dictionary<string, Race>();
		foreach (Race race in Config.LoadRaces())
		{
			Races.Add(race.Id, race);
		}
		SocietyCults = new global::System.Collections.Generic.Dictionary<string, SocietyCultContext>();
		foreach (SocietyCult societyCult in Config.LoadSocietyCults())
		{
			SocietyCults.Add(societyCult.ID, new SocietyCultContext(societyCult));
		}
		SocietyActivities = new global::System.Collections.Generic.Dictionary<string, SocietyActivity>();
		foreach (SocietyActivity societyActivity in Config.LoadSocietyActivities())
		{
			SocietyActivities.Add(societyActivity.Id, societyActivity);
		}
		SocietyRelationships = new global::System.Collections.Generic.Dictionary<string, SocietyRelationshipInfo>();
		foreach (SocietyRelationshipInfo societyRelationship in gameModel.SocietyRelationships)
		{
			SocietyRelationships.Add(societyRelationship.Id, societyRelationship);
		}
		// The lambda tells ContextDictionary how to get the underlying Society back from a
		// SocietyContext.
		Societies = new Assets.Utils.ContextDictionary<string, SocietyContext, Society>(gameModel.Societies, (SocietyContext s) => s.Society);
		Societies.Sync((Society s) => s.Id, SocietyContextCreator.SocietyContext);
		FakeSocieties = new global::System.Collections.Generic.Dictionary<string, SocietyContext>();
		foreach (Society fakeSociety in gameModel.FakeSocieties)
		{
			FakeSocieties.Add(fakeSociety.Id, SocietyContextCreator.SocietyContext(fakeSociety));
		}
		RemovedSocieties = new global::System.Collections.Generic.Dictionary<string, SocietyContext>();
		foreach (Society removedSociety in gameModel.RemovedSocieties)
		{
			RemovedSocieties.Add(removedSociety.Id, SocietyContextCreator.SocietyContext(removedSociety));
		}
		SocietiesInfos = new Dictionary<string, SocietyInfo>();
		foreach (SocietyInfo societyInfo in Config.LoadSocietiesInfos())
		{
			SocietiesInfos.Add(societyInfo.Id, societyInfo);
		}
		Techs = new Dictionary<string, TechContext>();
		foreach (Tech tech in gameModel.Techs)
		{
			Techs.Add(tech.ID, new TechContext(tech));
		}
		Buildings = Config.LoadBuildings().ToDictionary(b => b.ID, b => new BuildingContext(b));
		DefaultWonders = new Dictionary<string, Wonder>();
		foreach (Wonder defaultWonder in gameModel.DefaultWonders)
		{
			DefaultWonders.Add(defaultWonder.Id, defaultWonder);
		}
		WonderForms = new Dictionary<string, WonderForm>();
		foreach (WonderForm wonderForm in gameModel.WonderForms)
		{
			WonderForms.Add(wonderForm.Id, wonderForm);
		}
		WonderSizes = new Dictionary<string, WonderSize>();
		foreach (WonderSize wonderSize in gameModel.WonderSizes)
		{
			WonderSizes.Add(wonderSize.Id, wonderSize);
		}
		WonderGalleries = new Dictionary<string, WonderGallery>();
		foreach (WonderGallery wonderGallery in gameModel.WonderGalleries)
		{
			WonderGalleries.Add(wonderGallery.Id, wonderGallery);
		}
		WonderFinishes = new Dictionary<string, WonderFinish>();
		foreach (WonderFinish wonderFinish in gameModel.WonderFinishes)
		{
			WonderFinishes.Add(wonderFinish.Id, wonderFinish);
		}
		ArchitectFeatures = new Dictionary<string, ArchitectFeature>();
		foreach (ArchitectFeature architectFeature in gameModel.ArchitectFeatures)
		{
			ArchitectFeatures.Add(architectFeature.Id, architectFeature);
		}
		Improvements = new global::System.Collections.Generic.Dictionary<string, Improvement>();
		foreach (Improvement improvement in gameModel.Improvements)
		{
			Improvements.Add(improvement.Id, improvement);
		}
		Travels = new global::System.Collections.Generic.Dictionary<string, TravelContext>();
		foreach (Travel travel in gameModel.Travels)
		{
			Travels.Add(travel.Id, new TravelContext(travel));
		}
		Directions = new Dictionary<string, DirectionContext>();
		foreach (Direction direction in gameModel.Directions)
		{
			Directions.Add(direction.ID, new DirectionContext(direction));
		}
		CellLandTypes = new global::System.Collections.Generic.Dictionary<string, CellLandType>();
		foreach (CellLandType cellLandType in Config.LoadCellLandTypes())
		{
			CellLandTypes.Add(cellLandType.ID, cellLandType);
		}
		CellLandscapes = new global::System.Collections.Generic.Dictionary<string, CellLandscape>();
		foreach (CellLandscape cellLandscape in Config.LoadCellLandscapes())
		{
			CellLandscapes.Add(cellLandscape.ID, cellLandscape);
		}
		AbilityAssets = new global::System.Collections.Generic.Dictionary<string, AbilityAssets>();
		foreach (AbilityAssets abilityAsset in Config.LoadAbilityAssets())
		{
			AbilityAssets.Add(abilityAsset.Name, abilityAsset);
		}
		TaskAssets = new Dictionary<string, TaskAssets>();
		foreach (TaskAssets taskAsset in gameModel.TaskAssets)
		{
			TaskAssets.Add(taskAsset.Name, taskAsset);
		}
		CellConnections = new global::System.Collections.Generic.Dictionary<string, CellConnection>();
		foreach (CellConnection cellConnection in Config.LoadCellConnections())
		{
			CellConnections.Add(cellConnection.CellId, cellConnection);
		}
		City = new MapContext(gameModel.City);
		Egypt = new MapContext(gameModel.Egypt);
		// A loaded game always opens on the city map, whatever map was saved.
		gameModel.UIState.CurrentMapId = "city";
		MapContext = City;
		ActiveEvents = new List<GameEventContext>();
		foreach (string activeEvent in gameModel.ActiveEvents)
		{
			ActiveEvents.Add(new GameEventContext(gameModel.AllEvents[activeEvent]));
		}
		Cults = new Dictionary<string, CultContext>();
		foreach (Cult cult in gameModel.Cults)
		{
			Cults.Add(cult.ID, new CultContext(cult));
		}
		CultResources = new global::System.Collections.Generic.Dictionary<string, CultResourceContext>();
		foreach (CultResource cultResource in gameModel.CultResources)
		{
			CultResources.Add(cultResource.ID, new CultResourceContext(cultResource));
		}
		StrategicResources = new global::System.Collections.Generic.Dictionary<string, StrategicResource>();
		foreach (StrategicResource strategicResource in gameModel.StrategicResources)
		{
			StrategicResources.Add(strategicResource.Id, strategicResource);
		}
		CultActions = new global::System.Collections.Generic.Dictionary<string, CultActionContext>();
		foreach (CultAction cultAction in gameModel.CultActions)
		{
			CultActions.Add(cultAction.Id, new CultActionContext(cultAction));
		}
		StrategicImprovements = new Dictionary<string, StrategicImprovement>();
		foreach (StrategicImprovement strategicImprovement in gameModel.StrategicImprovements)
		{
			StrategicImprovements.Add(strategicImprovement.Id, strategicImprovement);
		}
		StrategicImprovementUpgrades = new global::System.Collections.Generic.Dictionary<string, StrategicImprovementUpgrade>();
		foreach (StrategicImprovementUpgrade strategicImprovementUpgrade in gameModel.StrategicImprovementUpgrades)
		{
			StrategicImprovementUpgrades.Add(strategicImprovementUpgrade.Id, strategicImprovementUpgrade);
		}
		CheatButtons = new global::System.Collections.Generic.Dictionary<string, CheatButton>();
		foreach (CheatButton cheatButton in Config.LoadCheatButtons())
		{
			CheatButtons.Add(cheatButton.Id, cheatButton);
		}
		// Rebuilds the in-progress building from the save and links it to production again, as
		// StartBuilding would.
		if (gameModel.CurrentBuilding != null)
		{
			_currentBuilding = new BuildingTaskContext(gameModel.CurrentBuilding);
			ResourcesContext["production"].AddSource(CurrentBuilding.Source);
		}
		Regions = new global::System.Collections.Generic.Dictionary<string, Region>();
		foreach (Region region in gameModel.Regions)
		{
			Regions.Add(region.Id, region);
		}
		Bonuses = new global::System.Collections.Generic.Dictionary<string, StartBonusContext>();
		foreach (StartBonus bonus in gameModel.Bonuses)
		{
			Bonuses.Add(bonus.ID, new StartBonusContext(bonus));
		}
		GameParams = new global::System.Collections.Generic.Dictionary<string, StartBonusContext>();
		foreach (StartBonus gameParam in gameModel.GameParams)
		{
			GameParams.Add(gameParam.ID, new StartBonusContext(gameParam));
		}
		GalleryConcepts = new global::System.Collections.Generic.Dictionary<string, GalleryConceptContext>();
		foreach (GalleryConcept galleryConcept in gameModel.GalleryConcepts)
		{
			GalleryConcepts.Add(galleryConcept.Id, new GalleryConceptContext(galleryConcept));
		}
		EventIcons = new IconsContext(gameModel.EventIcons);
		NotificationIcons = new IconsContext(gameModel.NotificationIcons);
		UIState = new UIContext(gameModel.UIState);
		SocietyFirstContacted = gameModel.SocietyFirstContacted;
		NotifySubscribers();
	}

	/// <summary>
	/// Re-applies the task templates to tasks that were already assigned to cells in both maps.
	/// Each cell's task list is copied first, so RestoreTask can change a cell's assignments while
	/// its tasks are being walked.
	/// </summary>
	public void RestoreCellTasks()
	{
		IEnumerable<KeyValuePair<string, CellContext>> allCells = City.Cells.Concat(Egypt.Cells);
		List<CellTaskContext> tasks = new List<CellTaskContext>();
		foreach (KeyValuePair<string, CellContext> cellEntry in allCells)
		{
			tasks = new List<CellTaskContext>(cellEntry.Value.AssignedTasks);
			foreach (CellTaskContext task in tasks)
			{
				TaskTemplate.RestoreTask(task, cellEntry.Value);
			}
		}
	}

	internal void AddWarrior()
	{
		GameEventController.Instance.GetEvent("Functions").SafeCall("AddWarrior");
	}

	internal void KillWarrior()
	{
		GameEventController.Instance.GetEvent("Functions").SafeCall("KillWarrior");
	}

	/// <summary>
	/// Returns a new clone of the default wonder and appends it to UserWonders, so each call adds
	/// another entry. For customizable wonders, form, size, finish and gallery parts that are not
	/// yet unlocked are swapped for available ones.
	/// </summary>
	public Wonder GetUserWonder(string wonderId)
	{
		Wonder wonder = DefaultWonders[wonderId].Clone();
		if (wonder.CanCustomize)
		{
			wonder.FormId = GetWonderConstructionAvailable(WonderForms, wonder.FormId);
			wonder.SizeId = GetWonderConstructionAvailable(WonderSizes, wonder.SizeId);
			wonder.FinishId = GetWonderConstructionAvailable(WonderFinishes, wonder.FinishId);
			wonder.GalleryId = GetWonderConstructionAvailable(WonderGalleries, wonder.GalleryId);
		}
		UserWonders.Add(wonder);
		return wonder;
	}

	/// <summary>
	/// Keeps the requested part if it needs no technology or its technology is explored. Otherwise
	/// it picks the first available part in the dictionary's order. First throws if no part at all
	/// is available, and both lookups throw on an unknown id.
	/// </summary>
	private string GetWonderConstructionAvailable<T>(Dictionary<string, T> constructions, string constructionId) where T : IWonderConstruction
	{
		T construction = constructions[constructionId];
		bool isAvailable = string.IsNullOrEmpty(construction.RequiredTechnologyId) || Techs[construction.RequiredTechnologyId].Explored;
		if (isAvailable)
		{
			return constructionId;
		}
		return constructions.Values.First((T x) => string.IsNullOrEmpty(x.RequiredTechnologyId) || Techs[x.RequiredTechnologyId].Explored).Id;
	}

	public KeyValuePair<string, int>[] GetConnectedCells(string originCellId, int depth = 1)
	{
		// Depth 1 returns just the direct neighbours, each paired with 1.
		string[] reachedCellIds = CellConnections[originCellId].ConnectedCellIds;
		int cellDepth = 1;
		KeyValuePair<string, int>[] result = reachedCellIds.Select((string x) => new KeyValuePair<string, int>(x, cellDepth)).ToArray();
		int ringStart = 0;
		int ringEnd;
		// This is a breadth-first walk over CellConnections. ringStart..ringEnd marks the cells added by
		// the previous ring, and each pass adds one ring and raises cellDepth by 1. With depth 3
		// and the origin linked to A, and A linked to B, the result is A at 1 and B at 2, plus any
		// cell reached from B at 3. The loop stops early once a ring adds nothing new.
		for (; depth > 1 && ringStart < reachedCellIds.Length; ringStart = ringEnd)
		{
			depth--;
			cellDepth++;
			ringEnd = reachedCellIds.Length;
			for (int i = ringStart; i < ringEnd; i++)
			{
				reachedCellIds = reachedCellIds.Concat(CellConnections[reachedCellIds[i]].ConnectedCellIds.Except(reachedCellIds).Except(new string[1] { originCellId })).ToArray();
			}
			result = result.Concat(reachedCellIds.Where((string x) => result.All((KeyValuePair<string, int> y) => y.Key != x)).Select((string x) => new KeyValuePair<string, int>(x, cellDepth)).ToArray())
				.ToArray();
		}
		return result;
	}

	/// <summary>
	/// Breadth-first search over CellConnections that returns how many rings out the target lies.
	/// Direct neighbours give 1, and their neighbours give 2. The check runs after each cell's
	/// expansion, and a target equal to the origin gives 1 because the origin is in the array from
	/// the start. The search stops after 99 rings, or when nothing new is reached, and then logs
	/// and returns -1.
	/// </summary>
	public int GetDepthBetweenCells(string originCellId, string targetCellId)
	{
		string[] originCellIds = new string[1] { originCellId };
		string[] reachedCellIds = originCellIds;
		int depth = 0;
		int ringsLeft = 100;
		int i = 0;
		while (ringsLeft > 1 && i < reachedCellIds.Length)
		{
			ringsLeft--;
			depth++;
			int ringEnd = reachedCellIds.Length;
			for (int j = i; j < ringEnd; j++)
			{
				reachedCellIds = reachedCellIds.Concat(CellConnections[reachedCellIds[j]].ConnectedCellIds.Except(reachedCellIds).Except(originCellIds)).ToArray();
				if (reachedCellIds.Contains(targetCellId))
				{
					return depth;
				}
			}
		}
		Debug.LogErrorFormat("failed to find distance between cells: {0} - {1}", originCellId, targetCellId);
		return -1;
	}

	public void AddEventIcon(EventIcon ei)
	{
		EventIcons.Add(ei);
		NotifySubscribers();
	}

	public void DeleteEventIcon(EventIconContext ei)
	{
		EventIcons.Delete(ei);
		NotifySubscribers();
	}

	public void AddNotificationIcon(EventIcon ei)
	{
		NotificationIcons.Add(ei);
		NotifySubscribers();
	}

	public void DeleteNotificationIcon(EventIconContext ei)
	{
		NotificationIcons.Delete(ei);
		NotifySubscribers();
	}

	/// <summary>
	/// Resources are collected before the maps and the building take their turn. The building's new
	/// progress is checked only after the resources are reset. Dead events are collected before
	/// AddTurn advances the counter and fires OnTurn.
	/// </summary>
	public void NextTurn()
	{
		ResourcesContext.PreCollect();
		ResourcesContext.CollectResources();
		City.Turn();
		Egypt.Turn();
		TurnCurrentBuilding();
		ResourcesContext.ResetResources();
		CheckCurrentBuilding();
		EventIcons.Turn();
		NotificationIcons.Turn();
		gameModel.AllEvents.CollectDeadEvents();
		AddTurn();
	}

	/// <summary>
	/// Year comes from Calendar when it has an entry for the new turn. Otherwise the year goes down
	/// by one, and zero is skipped. Example: year 1 on a turn missing from the calendar becomes 0
	/// and then -1. With a delta above 1, only the final turn is looked up.
	/// </summary>
	public void AddTurn(int delta = 1)
	{
		gameModel.Turn += delta;
		GlobalState.Instance.LastTurn = gameModel.Turn;
		if (Calendar.Current.ContainsKey(gameModel.Turn))
		{
			gameModel.Year = Calendar.Current[gameModel.Turn];
		}
		else
		{
			gameModel.Year -= 1;
		}
		if (gameModel.Year == 0)
		{
			gameModel.Year -= 1;
		}
		if (this.OnTurn != null)
		{
			this.OnTurn();
		}
		NotifySubscribers();
	}

	/// <summary>
	/// The worker is added by the "Functions" script. The overpopulation check runs afterward, on
	/// the updated population.
	/// </summary>
	public void CreateWorker()
	{
		GameEventController.Instance.GetEvent("Functions").SafeCall("AddWorker");
		if (Population > PopulationLimit)
		{
			GameEventController.Instance.AddEventToQueue("GeneralOverpopulation");
		}
		NotifySubscribers();
	}

	public bool WasEventRun(string iD)
	{
		return gameModel.WasRun.Contains(iD);
	}

	public bool WasEventEnded(string iD)
	{
		return gameModel.WasEnded.Contains(iD);
	}

	/// <summary>
	/// At most one worker dies per cell, because each chosen cell is removed from the pool. Asking
	/// for 5 kills when 3 cells have workers plays only 3. Unlike KillWorker, this does not call
	/// the "Functions" script.
	/// </summary>
	public void PlayKillWorkerEffectAtRandomCells(int workersToKill)
	{
		List<CellContext> cellsWithWorkers = (from c in City.Cells.Values.Concat(Egypt.Cells.Values)
			where c.WorkersCount > 0
			select c).ToList();
		int killCount = Mathf.Min(workersToKill, cellsWithWorkers.Count);
		for (int i = 0; i < killCount; i++)
		{
			CellContext cellContext = cellsWithWorkers.RandomElement();
			cellContext.InvokeKilled();
			cellContext.RemoveWorker();
			cellsWithWorkers.Remove(cellContext);
		}
	}

	public void KillWorker()
	{
		GameEventController.Instance.GetEvent("Functions").SafeCall("KillWorker");
		NotifySubscribers();
	}

	/// <summary>
	/// Takes one worker from the first city cell that has any, or else from the first Egypt cell.
	/// Cells are tried in the maps' enumeration order.
	/// </summary>
	private void ReleaseOneWorker()
	{
		foreach (CellContext cell in City.Cells.Values)
		{
			if (cell.WorkersCount > 0)
			{
				cell.RemoveWorker();
				cell.InvokeKilled();
				return;
			}
		}
		foreach (CellContext cell in Egypt.Cells.Values)
		{
			if (cell.WorkersCount > 0)
			{
				cell.RemoveWorker();
				cell.InvokeKilled();
				return;
			}
		}
		NotifySubscribers();
	}

	public MapContext GetCurrentMapContext()
	{
		return MapContext;
	}

	public bool IsCurrentContextCityMap()
	{
		// Compares map names rather than references.
		return MapContext.Name == City.Name;
	}

	/// <summary>
	/// Searches cell values by ID, so it returns null for an id on neither map.
	/// </summary>
	public MapContext GetMapForCell(string cellId)
	{
		if (City.Cells.Values.Any((CellContext x) => x.ID == cellId))
		{
			return City;
		}
		if (Egypt.Cells.Values.Any((CellContext x) => x.ID == cellId))
		{
			return Egypt;
		}
		return null;
	}

	/// <summary>
	/// Only changes which map is current. The map's contents are left as they are.
	/// </summary>
	public void SwitchToEgypt()
	{
		MapContext = Egypt;
		NotifySubscribers();
		MusicController.instance.SwitchMusic("egypt");
	}

	public void SwitchToCity()
	{
		MapContext = City;
		NotifySubscribers();
		MusicController.instance.SwitchMusic("city");
	}

	/// <summary>
	/// Passes the cell only when one is given, so events without a cell use the controller's
	/// overload that takes no cell.
	/// </summary>
	public void RunEvent(string eId, CellContext cell = null)
	{
		if (cell == null)
		{
			GameEventController.Instance.AddEventToQueue(eId);
		}
		else
		{
			GameEventController.Instance.AddEventToQueue(eId, cell);
		}
	}

	public GameEvent RunClonedEvent(string eId, CellContext cell)
	{
		return GameEventController.Instance.AddClonedEventToQueue(eId, cell);
	}

	/// <summary>
	/// Probes the event's start condition, then marks the event Finished and collects dead events,
	/// so checking has a side effect on the event map. Unknown ids are logged and give false.
	/// </summary>
	public bool CanRunEvent(string eId)
	{
		if (Events[eId] == null)
		{
			Debug.LogError("Event not found: " + eId);
			return false;
		}
		bool wasStarted = Events[eId].CanWeStart();
		Events[eId].State = EventState.Finished;
		Events.CollectDeadEvents();
		return wasStarted;
	}

	/// <summary>
	/// Returns null for an empty id or an id on neither map. It reads Current rather than this
	/// instance.
	/// </summary>
	public CellContext FindCell(string cellId)
	{
		if (string.IsNullOrEmpty(cellId))
		{
			return null;
		}
		CellContext result = null;
		if (Current.City.Cells.ContainsKey(cellId))
		{
			result = Current.City.Cells[cellId];
		}
		else if (Current.Egypt.Cells.ContainsKey(cellId))
		{
			result = Current.Egypt.Cells[cellId];
		}
		return result;
	}

	/// <summary>
	/// Union also removes duplicates, so a cell that appears in both maps is returned once.
	/// </summary>
	public CellContext[] FindCellsWithSociety(string societyId)
	{
		return Current.City.Cells.Values.Where((CellContext x) => x.SocietyId == societyId).Union(Current.Egypt.Cells.Values.Where((CellContext x) => x.SocietyId == societyId))
			.ToArray();
	}

	/// <summary>
	/// Keeps three records in step: the controller binding, the context list, and the model's id
	/// list that Init reloads from.
	/// </summary>
	public GameEventContext AddActiveEvent(GameEvent e)
	{
		GameEventContext gameEventContext = new GameEventContext(e);
		GameEventController.Instance.BindWith(gameEventContext);
		ActiveEvents.Add(gameEventContext);
		gameModel.ActiveEvents.Add(e.ID);
		NotifySubscribers();
		return gameEventContext;
	}

	/// <summary>
	/// Removes the event from the same three places AddActiveEvent fills.
	/// </summary>
	public void DeleteActiveEvent(GameEventContext ec)
	{
		GameEventController.Instance.RemoveBinding(ec);
		gameModel.ActiveEvents.Remove(ec.Event.ID);
		ActiveEvents.Remove(ec);
		NotifySubscribers();
	}

	/// <summary>
	/// Matches by reference, so a cloned event with the same id does not match.
	/// </summary>
	public GameEventContext GetContextFor(GameEvent e)
	{
		return ActiveEvents.Find((GameEventContext ec) => ec.Event == e);
	}

	/// <summary>
	/// Matches by event id with ordinal comparison and by reference to the resolved cell, so clones
	/// of one event on different cells can be told apart. A null or unknown cellId matches only
	/// events with no current cell.
	/// </summary>
	public GameEventContext GetContextFor(GameEvent e, string cellId)
	{
		CellContext cell = FindCell(cellId);
		return ActiveEvents.Find((GameEventContext ec) => ec.Event.ID.Equals(e.ID, StringComparison.Ordinal) && ec.Event.CurrentCell == cell);
	}

	/// <summary>
	/// Adds an id only once, so repeated runs leave a single entry.
	/// </summary>
	public void AddToWasRun(string eID)
	{
		if (!gameModel.WasRun.Contains(eID))
		{
			gameModel.WasRun.Add(eID);
		}
	}

	public void AddToWasEnded(string eID)
	{
		if (!gameModel.WasEnded.Contains(eID))
		{
			gameModel.WasEnded.Add(eID);
		}
	}

	/// <summary>
	/// Returns, for each resource, 15 × ExpeditionBonusModifier × bonus × the sum of the bonuses of
	/// explored strategic resources on the target. A wadi task replaces the starting bonus of 1
	/// with its own buff, and a dried well then multiplies it by 1 - Debuff/100. Example: buff 1.2,
	/// Debuff 25, modifier 1 and summed amount 2 give 15 × 0.9 × 2 = 27.
	/// </summary>
	public Dictionary<string, float> GetResultForExpedition(CellContext target)
	{
		float bonus = 1f;
		CellTaskContext cellTaskContext = target.FindTask(WadiTaskTemplate.TaskName);
		if (cellTaskContext != null)
		{
			bonus = cellTaskContext.ExpeditionBonusBuff;
		}
		if (target.HasTask(DriedWellTaskTemplate.TaskName))
		{
			bonus *= 1f - 0.01f * DriedWellTaskTemplate.Debuff;
		}
		return (from x in target.AssignedTasks.Where((CellTaskContext x) => x.IsStrategicResource && x.StrategicResourceExplored).SelectMany((CellTaskContext x) => StrategicResources[x.StrategicResourceId].Bonus)
			group x by x.ResourceId).ToDictionary((IGrouping<string, ResourceAmount> key) => key.Key, (IGrouping<string, ResourceAmount> value) => 15f * Global.ExpeditionBonusModifier * bonus * value.Sum((ResourceAmount x) => x.Amount));
	}

	/// <summary>
	/// Returns 0 when no event map exists. Otherwise it requires the "Consumption" entry to be an
	/// Events.Consumption.
	/// </summary>
	public float GetMaatConsumption()
	{
		if (Events != null)
		{
			return (Events["Consumption"] as global::Events.Consumption).GetMaatConsumption();
		}
		return 0f;
	}

	public float GetNextMaatConsumption()
	{
		if (Events != null)
		{
			return (Events["Consumption"] as global::Events.Consumption).GetNextMaatConsumption();
		}
		return 0f;
	}

	public SocietyContext FindSociety(string societyId)
	{
		if (string.IsNullOrEmpty(societyId))
		{
			Debug.LogWarning("GC FindSociety: societyId is empty");
			return null;
		}
		if (Societies.ContainsKey(societyId))
		{
			return Societies[societyId];
		}
		if (RemovedSocieties.ContainsKey(societyId))
		{
			return RemovedSocieties[societyId];
		}
		Debug.LogWarning("Failed to find society: " + societyId);
		return null;
	}

	public float GetEgyptCellPopulationModifier()
	{
		return 40f;
	}

	/// <summary>
	/// Creates an empty modifier set on first request and stores it in the model, so it is saved
	/// with the game.
	/// </summary>
	public ImprovementModifiers GetImprovementModifiers(string improvementId)
	{
		if (!gameModel.ImprovementModifiers.ContainsKey(improvementId))
		{
			gameModel.ImprovementModifiers.Add(improvementId, new ImprovementModifiers());
		}
		return gameModel.ImprovementModifiers[improvementId];
	}

	/// <summary>
	/// Adds to the additive part of the improvement's bonus modifier for one resource. Only city
	/// cells with the improvement have their productivity recomputed.
	/// </summary>
	public void AddImprovementBonusModifier(string improvementId, string resourceId, float value)
	{
		ImprovementModifiers improvementModifiers = GetImprovementModifiers(improvementId);
		TaskPriceModifiers taskPriceModifiers = improvementModifiers.GetResourceModifierFor(resourceId, ImprovementModifiersType.Bonus);
		taskPriceModifiers.AddModifier += value;
		CellContext[] cellsWithImprovement = City.Cells.Values.Where((CellContext x) => x.HasTask(improvementId)).ToArray();
		for (int i = 0; i < cellsWithImprovement.Length; i++)
		{
			cellsWithImprovement[i].UpdateProductivity();
		}
		NotifySubscribers();
	}

	/// <summary>
	/// Multiplies the bonus modifier of each resource the improvement yields by 1 + value. The
	/// effect compounds, so two calls with 0.1 give 1.21.
	/// </summary>
	public void AddImprovementModifiers(string improvementId, float value)
	{
		Improvement improvement = Improvements[improvementId];
		ImprovementModifiers improvementModifiers = GetImprovementModifiers(improvementId);
		foreach (ResourceAmount resourceAmount in improvement.Bonus)
		{
			TaskPriceModifiers taskPriceModifiers = improvementModifiers.GetResourceModifierFor(resourceAmount.ResourceId, ImprovementModifiersType.Bonus);
			taskPriceModifiers.MultiplyModifier *= 1f + value;
		}
		CellContext[] cellsWithImprovement = City.Cells.Values.Where((CellContext x) => x.HasTask(improvementId)).ToArray();
		for (int i = 0; i < cellsWithImprovement.Length; i++)
		{
			cellsWithImprovement[i].UpdateProductivity();
		}
		NotifySubscribers();
	}

	/// <summary>
	/// Multiplies the rent modifier by 1 + value for each rent resource. Each city cell's upkeep
	/// source is then rebuilt from the base rent, so the new cost applies at once.
	/// </summary>
	public void AddImprovementRentModifier(string improvementId, float value)
	{
		Improvement improvement = Improvements[improvementId];
		ImprovementModifiers improvementModifiers = GetImprovementModifiers(improvementId);
		foreach (ResourceAmount rentAmount in improvement.Rent)
		{
			TaskPriceModifiers taskPriceModifiers = improvementModifiers.GetResourceModifierFor(rentAmount.ResourceId, ImprovementModifiersType.Rent);
			taskPriceModifiers.MultiplyModifier *= 1f + value;
			CellTask[] upkeepTasks = (from x in City.Cells.Values
				where x.HasTask(improvementId)
				select x).Select((CellContext x) => x.GetTask(improvementId + "_upkeep_" + rentAmount.ResourceId)).ToArray();
			ResourceContext resourceContext = ResourceContext.ContextForResource(rentAmount.ResourceId);
			for (int j = 0; j < upkeepTasks.Length; j++)
			{
				SourceContext sourceById = resourceContext.GetSourceById(upkeepTasks[j].ModelID);
				// The new consumption is rebuilt from the base rent amount, so repeated calls
				// compound only through MultiplyModifier.
				sourceById.Consumption = (rentAmount.Amount + taskPriceModifiers.AddModifier) * taskPriceModifiers.MultiplyModifier;
			}
		}
		CellContext[] cellsWithImprovement = City.Cells.Values.Where((CellContext x) => x.HasTask(improvementId)).ToArray();
		for (int k = 0; k < cellsWithImprovement.Length; k++)
		{
			cellsWithImprovement[k].UpdateProductivity();
		}
		NotifySubscribers();
	}

	/// <summary>
	/// Reads "globals" in lowercase, a different key from the "Globals" used by the other
	/// properties.
	/// </summary>
	public float PopulationLimitModifierFromTeches => Events["globals"].Get<float>("PopulationLimitModifierFromTeches");

	/// <summary>
	/// Workshops and barracks ignore the tech modifier. The sum is rounded down, so 2.5 + 1.0 gives
	/// 3.
	/// </summary>
	public int GetTotalPopulationLimit(Improvement improvement)
	{
		float techModifier = ((improvement.Id != "workshop" && improvement.Id != "barraks") ? PopulationLimitModifierFromTeches : 0f);
		return Mathf.FloorToInt(improvement.PopulationLimitModifier + techModifier);
	}

	/// <summary>
	/// The trial buff shortens the expedition by that percentage, rounded up. A duration of 10 with
	/// a buff of 25 gives ceil(7.5) = 8.
	/// </summary>
	public int GetExpeditionDuration()
	{
		float durationFactor = 1f - ((global::Events.Globals)Events["globals"]).ExpeditionBuffFromTrial * 0.01f;
		return Mathf.CeilToInt(Global.ExpeditionDuration * durationFactor);
	}

	/// <summary>
	/// When decentralization is unlocked and crosses 1 from below, both the free expedition call
	/// and the army buff call are queued for after the update. The count is clamped to 1..100
	/// whether or not it is unlocked. Strategic improvement tooltips on explored, non-independent
	/// Egypt society cells are refreshed afterward.
	/// </summary>
	public void AddToDecentralization(float value)
	{
		string freeExpeditionCall = string.Empty;
		string armyBuffCall = string.Empty;
		if (ResourcesContext["decentralization"].IsUnlocked)
		{
			if (ResourcesContext["decentralization"].Count < 1f && ResourcesContext["decentralization"].Count + value >= 1f)
			{
				freeExpeditionCall = "ShowFreeExpedition";
			}
			if (ResourcesContext["decentralization"].Count < 1f && ResourcesContext["decentralization"].Count + value >= 1f)
			{
				armyBuffCall = "ShowArmyBuff";
			}
		}
		// The calls are run only after the new count is stored, so the scripts see the updated
		// value.
		ResourcesContext["decentralization"].Count = Mathf.Clamp(ResourcesContext["decentralization"].Count + value, 1f, 100f);
		if (!string.IsNullOrEmpty(freeExpeditionCall))
		{
			Events["decentralization"].SafeCall(freeExpeditionCall);
		}
		if (!string.IsNullOrEmpty(armyBuffCall))
		{
			Events["decentralization"].SafeCall(armyBuffCall);
		}
		foreach (CellContext cell in Egypt.Cells.Values.Where((CellContext x) => x.IsExplored && x.HasSociety && x.SocietyContext.ControlType != SocietyControlType.Independent))
		{
			foreach (StrategicImprovementContext strategicImprovement in cell.StrategicImprovements)
			{
				strategicImprovement.UpdateTooltip();
			}
		}
	}

	/// <summary>
	/// The cost equals the decentralization count while unlocked, and 0 otherwise.
	/// </summary>
	public float GetImprovementCostFromDecentralization()
	{
		if (!ResourcesContext["decentralization"].IsUnlocked)
		{
			return 0f;
		}
		return 1f * ResourcesContext["decentralization"].Count;
	}

	/// <summary>
	/// Needs a count of at least 10. A count of 20 then gives 0.2 × 20 = 4.
	/// </summary>
	public float GetFreeImprovementChanceFromDecentralization()
	{
		if (ResourcesContext["decentralization"].Count < 10f || !ResourcesContext["decentralization"].IsUnlocked)
		{
			return 0f;
		}
		return 0.2f * ResourcesContext["decentralization"].Count;
	}

	/// <summary>
	/// Starts at a count of 1, the clamp minimum, so any unlocked count gives 0.2 per point.
	/// </summary>
	public float GetFreeExpeditionChanceFromDecentralization()
	{
		if (ResourcesContext["decentralization"].Count < 1f || !ResourcesContext["decentralization"].IsUnlocked)
		{
			return 0f;
		}
		return 0.2f * ResourcesContext["decentralization"].Count;
	}

	/// <summary>
	/// Half a point per unit of decentralization, so a count of 10 gives 5.
	/// </summary>
	public float GetArmyBuffFromDecentralization()
	{
		if (ResourcesContext["decentralization"].Count < 1f || !ResourcesContext["decentralization"].IsUnlocked)
		{
			return 0f;
		}
		return 0.5f * ResourcesContext["decentralization"].Count;
	}

	/// <summary>
	/// Fills the SkipTrial event's fields with localized text before queuing it, since the event
	/// reads them when it runs.
	/// </summary>
	public void SkipTrial(string trialName, bool gameOver = false)
	{
		global::Events.SkipTrial skipTrial = Events["SkipTrial"] as global::Events.SkipTrial;
		skipTrial.SkippedTrialName = LocalizationManager.Get(trialName);
		skipTrial.IncompleteQuestName = LocalizationManager.Get(GetIncompleteQuest());
		skipTrial.GameOver = gameOver;
		RunEvent("SkipTrial");
	}

	public bool IsTrialSkipped()
	{
		return !string.IsNullOrEmpty(GetIncompleteQuest());
	}

	/// <summary>
	/// Checks the quests in a fixed order and returns the localization key of the first one not yet
	/// ended. An empty string means all are done.
	/// </summary>
	private string GetIncompleteQuest()
	{
		if (!Events["QuestNewSociety"].IsEnd)
		{
			return "trial_skip_quest_new_society_name";
		}
		if (!Events["QuestAssimilation"].IsEnd)
		{
			return "trial_skip_quest_assimilation_name";
		}
		if (!Events["QuestNationRise"].IsEnd)
		{
			return "trial_skip_quest_nation_rise_name";
		}
		if (!Events["QuestNewChiefdom"].IsEnd)
		{
			return "trial_skip_quest_new_chiefdom_name";
		}
		if (!Events["MenesProjects"].IsEnd)
		{
			return "trial_skip_quest_new_capital_name";
		}
		return string.Empty;
	}

	public void ChangeBuildingsConsumptions(bool addMod, float multiplyModifier)
	{
		ChangeBuildingsConsumptions(addMod, multiplyModifier, (Improvement i) => true);
	}

	/// <summary>
	/// Scales the rent modifier of each matching improvement once, even when several city cells
	/// have it. addMod multiplies by the factor and false divides by it, so a call with true and
	/// then false, both at 1.5, cancels out. Improvements with blocked prices are skipped, and each
	/// upkeep source's consumption is rebuilt from the base rent.
	/// </summary>
	public void ChangeBuildingsConsumptions(bool addMod, float multiplyModifier, Func<Improvement, bool> filter)
	{
		HashSet<string> processedImprovements = new HashSet<string>();
		foreach (CellContext cell in City.Cells.Values)
		{
			List<Improvement> improvements = cell.GetImprovements();
			if (improvements == null || improvements.Count == 0)
			{
				continue;
			}
			for (int i = 0; i < improvements.Count; i++)
			{
				Improvement improvement = improvements[i];
				if (!filter(improvement))
				{
					continue;
				}
				CellTaskContext cellTaskContext = cell.FindTask(improvement.Id);
				if (cellTaskContext == null || cellTaskContext.ImprovementPricesBlocked)
				{
					continue;
				}
				// HashSet.Add returns false for an id already handled, so later cells with the
				// same improvement skip the modifier change.
				if (!processedImprovements.Add(improvement.Id))
				{
					continue;
				}
				ImprovementModifiers improvementModifiers = GetImprovementModifiers(improvement.Id);
				ResourceAmount[] rent = improvement.Rent;
				for (int j = 0; j < rent.Length; j++)
				{
					ResourceAmount rentAmount = rent[j];
					TaskPriceModifiers taskPriceModifiers = improvementModifiers.GetResourceModifierFor(rentAmount.ResourceId, ImprovementModifiersType.Rent);
					if (addMod)
					{
						taskPriceModifiers.MultiplyModifier *= multiplyModifier;
					}
					else
					{
						taskPriceModifiers.MultiplyModifier *= 1f / multiplyModifier;
					}
					// This selects every city cell that has the improvement, not only the current
					// cell, so each improvement is handled once across the outer loop.
					CellTask[] upkeepTasks = (from x in City.Cells.Values
						where x.HasTask(improvement.Id)
						select x).Select((CellContext x) => x.GetTask(improvement.Id + "_upkeep_" + rentAmount.ResourceId)).ToArray();
					ResourceContext resourceContext = ResourceContext.ContextForResource(rentAmount.ResourceId);
					foreach (CellTask cellTask in upkeepTasks)
					{
						SourceContext sourceContext = resourceContext.GetSourceById(cellTask.ModelID);
						sourceContext.Consumption = (rentAmount.Amount + taskPriceModifiers.AddModifier) * taskPriceModifiers.MultiplyModifier;
					}
					resourceContext.NotifySubscribers();
				}
			}
			// Every city cell that has improvements is recomputed, including ones whose
			// improvements were all skipped.
			cell.UpdateProductivity();
		}
		NotifySubscribers();
	}

	/// <summary>
	/// Locks nest as a counter: two locks need two unlocks before production resumes.
	/// </summary>
	public void LockProductionEgyptCell(string cellId)
	{
		if (!gameModel.LockedProductionEgyptCells.ContainsKey(cellId))
		{
			gameModel.LockedProductionEgyptCells.Add(cellId, 1);
		}
		else
		{
			gameModel.LockedProductionEgyptCells[cellId]++;
		}
	}

	/// <summary>
	/// A cell with no entry gets 0, which IsEgyptCellProductionLocked reads as unlocked.
	/// </summary>
	public void UnlockProductionEgyptCell(string cellId)
	{
		if (!gameModel.LockedProductionEgyptCells.ContainsKey(cellId))
		{
			gameModel.LockedProductionEgyptCells.Add(cellId, 0);
		}
		else
		{
			gameModel.LockedProductionEgyptCells[cellId]--;
		}
	}

	public bool IsEgyptCellProductionLocked(string cellId)
	{
		if (!gameModel.LockedProductionEgyptCells.ContainsKey(cellId))
		{
			return false;
		}
		return gameModel.LockedProductionEgyptCells[cellId] > 0;
	}

	/// <summary>
	/// Takes the highest "authority" price among cults that have one. At least one cult must have
	/// such a price, since Max throws on an empty sequence.
	/// </summary>
	public float GetMaxMaatCultCost()
	{
		return Cults.Where((KeyValuePair<string, CultContext> x) => x.Value.Prices.ContainsKey("authority")).Max((KeyValuePair<string, CultContext> x) => x.Value.Prices["authority"]);
	}
}
