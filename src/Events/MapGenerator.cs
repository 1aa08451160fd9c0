/*
 * Builds the starting world for a new game: landscapes, land types and threat levels on the Egypt
 * and city maps, societies on both, and the tasks seeded into each cell. Begin runs every step in
 * a fixed order because later steps read what earlier ones wrote. City tasks match on the land
 * types chosen first, and Egypt task rolls filter cells by landscape and strategic improvements
 * set during Egypt map generation. Start tasks come from a pool of StartTaskWrapper entries: their
 * amounts are rolled for the selected start bonus and then handed out cell by cell. The static
 * tutorial cell id is shared with the nested wrapper class for its matching rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Events
{
	public class MapGenerator : GameEvent
	{
		//-------------------------------
		// Privates
		//-------------------------------
		private List<StartTaskWrapper> _startTasks;
		/// <summary>
		/// Sum of Amount over every entry in _startTasks once InitStartTasksParams rolls them.
		/// AssignStartTasks lowers it together with the chosen entry's Amount, so it reaches zero
		/// exactly when the pool is spent.
		/// </summary>
		private int _totalTasksAmount;
		/// <summary>
		/// Used in two places. In StartTaskWrapper.RandomizeAmount an extra task is added when
		/// Random.Range(1, 100) rolls above this value. In GenerateSimpleTasksOnEgyptMap it is the
		/// cell removal threshold when micromanagement is off; with micromanagement on, 30 is used
		/// instead.
		/// </summary>
		private const int MicromanagementLargeScaleWorksAdditionalTaskChance = 20; // %

		/// <summary>
		/// Keyed by the possible start cells; each helper yields the three city cells that get
		/// libyan societies. The random part of each list is drawn once, when this generator is
		/// constructed, and InitStartSocieties consumes it. A start cell missing from these keys
		/// makes the dictionary lookup throw.
		/// </summary>
		private readonly Dictionary<string, StartCellsHelper> _startSocietyCells = new Dictionary<string, StartCellsHelper>
		{
			{
				"MH12", new StartCellsHelper(new List<string> {"MS08","MH16"}, new List<string> { "MH02","MH04"})
			},
			{
				"MH14", new StartCellsHelper(new List<string> {"MS03","MS08","MH12","MH16"}, new List<string> { "MH02","MH04"})
			},
			{
				"MH16", new StartCellsHelper(new List<string> {"MS03","MH12"}, new List<string> { "MH02","MH04"})
			},
			{
				"MH02", new StartCellsHelper(new List<string> {"MH12","MS03"}, new List<string>{"MH14"}, new List<string>{"MH16","MS08"})
			},
			{
				"MH04", new StartCellsHelper(new List<string> {"MH12","MS03"}, new List<string>{"MH14"}, new List<string>{"MH16","MS08"})
			}
		};

		/// <summary>
		/// Egypt cells that receive the necropolis strategic improvement in
		/// GenerateStrategicImprovements.
		/// </summary>
		private readonly string[] _necropolisCells = { "ED01", "ED02", "ED03", "ED04", "ED05", "ED06", "ED07", "ED08", "ED09", "ED10"};
		/// <summary>
		/// The first entry seeds the upper_egypt society and the rest are joined to it. Outside
		/// sandbox mode, the ED0 and ED10 filter keeps all of these cells out of the random society
		/// pass.
		/// </summary>
		private readonly string[] _upperEgypt = { "ED04", "ED05", "ED06", "ED07", "ED08", "ED09", "ED10" };

		/// <summary>
		/// Static so the nested StartTaskWrapper can read it in CellMatch. It is empty when the
		/// tutorial is off, and GenerateLandsForCityMap reads it, so Begin must set it before
		/// generating city lands.
		/// </summary>
		private static string _tutorialCell;

		/// <summary>
		/// Multiplier on PopulationLimitIncrement for start and Egypt societies when
		/// start_land_paradise is selected; for example, an increment of 10 becomes 7.
		/// </summary>
		private const float EasyModePopulationLimitDebuff = .7f;

		/// <summary>
		/// Task names AssignTasksToStartCells may place on the player's start cell.
		/// </summary>
		private readonly string[] _startCellTasks =
		{
			"task_acacia_name",
			"task_papyrus_name",
			"task_wildcereals_name",
			"task_fertileglade_name",
			"task_flint_name",
			"task_goodclay_name",
		};

		/// <summary>
		/// Task names AssignTasksToStartCells may place on the tutorial exploring cell.
		/// </summary>
		private readonly string[] _buildingFriendlyTasks =
		{
			"task_flint_name",
			"task_goodclay_name"
		};
        /// <summary>
        /// Each of these Egypt cells gets its own society with the default cult and is left out of
        /// the random society pass. CreateSociety gives ES01 and EV04 from this list a random
        /// player relationship.
        /// </summary>
        private string[] _individualSocietiesCells =
        {
            "EV04",
            "EV03",
            "ES01",
            "ES02"
        };

		//-------------------------------
		// Event
		//-------------------------------
		public override void Begin()
		{
			// Egypt landscapes and strategic improvements come first, because strategic resources,
			// simple Egypt tasks and mummy placement later filter cells by them.
			GenerateEgyptMap(GC.Egypt.Cells.Values.ToArray());
			// Reset on every run because the field is static and would otherwise keep the previous
			// game's tutorial cell.
			_tutorialCell = string.Empty;
			if (GC.IsTutorialOn)
				_tutorialCell = Global.GetExploringCellForTutorial();

			//-------------------------------
			// City
			//-------------------------------
			GenerateLandsForCityMap();
			// Deferred through the UI queue rather than called directly.
			UI.ExecuteInQueue(() => MapDragController.Instance.LookToImmediately(GameContext.Current.FindCell(Global.StartCell), "city", 1f));
			
			// Libyan societies land on city cells here; GenerateMummyTasks later skips any cell
			// that has a society.
			InitStartSocieties();
			GenerateSocietiesOnEgyptMap();

			//-------------------------------
			// Simple location generation
			//-------------------------------
			foreach (CellContext cell in GC.City.Cells.Values)
			{
				// Every city cell gets an improvements task and a land-type task, each taking the
				// land type's icon when it has one. Swamp and wildgrove tasks are added only on
				// their land types.
				TaskTemplate.CreateTaskFrom<ImprovementsTaskTemplate>(cell, task =>
				{
					var iconId = cell.CellLandType.IconId;
					if (!string.IsNullOrEmpty(iconId))
						task.TaskIconId = iconId;
				});

				if (cell.CellLandType.ID == "e_swamp_gathering" || cell.CellLandType.ID == "e_swamp_hunting")
					TaskTemplate.CreateTaskFrom<SwampTaskTemplate>(cell);

				if (cell.CellLandType.ID == "e_thicket" || cell.CellLandType.ID == "e_wildgrove")
					TaskTemplate.CreateTaskFrom<WildgroveTaskTemplate>(cell);

				TaskTemplate.CreateTaskFrom<LandTypeTaskTemplate>(cell, task =>
				{
					var iconId = cell.CellLandType.IconId;
					if (!string.IsNullOrEmpty(iconId))
						task.TaskIconId = iconId;
				});
			}

			// Amounts must be rolled before assignment, since AssignStartTasks spends
			// _totalTasksAmount.
			InitStartTasksParams();
			AssignStartTasks();

			//-------------------------------
			// Explore Start Locations
			//-------------------------------
			if (!GC.IsTutorialOn)
			{
				// Outside the tutorial, every cell connected to the start cell gets an explore
				// task; with the tutorial on, none are added here.
				var cells = GC.CellConnections[Global.StartCell].ConnectedCellIds;
				foreach (var cellId in cells)
				{
					Global.AddExploreTask(GC.City.Cells[cellId]);
				}
			}

			//-------------------------------
			// Egypt
			//-------------------------------

			Global.EgyptCell = "ED03";
			// ED03 is the Egypt starting cell: it is explored and visible at once, and its
			// neighbours get explore tasks.
			GC.Egypt.Cells[Global.EgyptCell].IsExplored = true;
			GC.Egypt.Cells[Global.EgyptCell].IsVisible = true;
			var cellsList = GC.CellConnections[Global.EgyptCell].ConnectedCellIds;
			foreach (var cellId in cellsList)
			{
				Global.AddExploreTask(GC.Egypt.Cells[cellId]);
			}

			// Fixed and random strategic resources; cells given one here are treated as taken by
			// later calls of AssignResourcesToCells.
			GenerateStrategicResources();

			// Generate travels
			IGrouping<string, TravelContext>[] groupedTravels = GC.Travels.Values.GroupBy(x => x.OriginCell).ToArray();
			// Travels are grouped by origin, so each origin Egypt cell gets one
			// TravelsTaskTemplate task however many travels start there. An origin id that is not
			// an Egypt cell would throw on lookup.
			for (int i = 0; i < groupedTravels.Length; i++)
			{
				CellContext cell = GC.Egypt.Cells[groupedTravels[i].Key];
				var template = new TravelsTaskTemplate(cell.ID);
				TaskTemplate.CreateTaskFrom(template, cell);
			}

			GenerateSimpleTasksOnEgyptMap();

			// Refreshes each Egypt cell after GenerateSimpleTasksOnEgyptMap has added upgrades.
			foreach (KeyValuePair<string, CellContext> pair in GC.Egypt.Cells)
			{
				pair.Value.UpdateStrategicImprovements();
			}

			// Mummies are placed last, after societies exist, because cells with a society are
			// skipped.
			if (Global.GameParamSelected("mode_mummy"))
			{
				GenerateMummyTasks();
			}
		}

		//-------------------------------
		// City
		//-------------------------------
		private void GenerateLandsForCityMap()
		{
			// The paradise bonus makes every hills cell grassland. Cells whose IDs fall in none of
			// the groups below keep their existing landscape and land type. Every cell still gets
			// its land type's productivity bonus at the end.
			bool easyMode = GameContext.Current.Bonuses["start_land_paradise"].Selected;

			// Start lands settings
			foreach (CellContext cell in GC.City.Cells.Values)
			{
				cell.BaseCapacity = 1;

				// Remote Highlands
				if (cell.ID == "MS01" || cell.ID == "MS02" || cell.ID == "MS03" || cell.ID == "MS04" || cell.ID == "MS05" || cell.ID == "MS07" || cell.ID == "MS08" || cell.ID == "MS09")
				{
					cell.CellLandscape = GameContext.Current.CellLandscapes["h_highlands"];
					cell.CellLandType = GameContext.Current.CellLandTypes["e_halfdesert"];
				}

				// Wadi
				if (cell.ID == "MV01" || cell.ID == "MV02" || cell.ID == "MV03" || cell.ID == "MV04")
				{
					cell.CellLandscape = GameContext.Current.CellLandscapes["h_wadi"];
					cell.CellLandType = GameContext.Current.CellLandTypes["e_wadi"];
				}

				// River
				if (cell.ID == "MW01" || cell.ID == "MW02" || cell.ID == "MW03" || cell.ID == "MW04" || cell.ID == "MW05")
				{
					cell.CellLandscape = GameContext.Current.CellLandscapes["h_river"];
					cell.CellLandType = GameContext.Current.CellLandTypes["e_purewater"];
				}

				// Floodplains
				if (cell.ID == "MG01" || cell.ID == "MG03" || cell.ID == "MG10" || cell.ID == "MG11" || cell.ID == "MG12" || cell.ID == "MG14" || cell.ID == "MG16" || cell.ID == "MG17" || cell.ID == "MG18" || cell.ID == "MG19" || cell.ID == "MG21" || cell.ID == "MG22")
				{
					cell.CellLandscape = GameContext.Current.CellLandscapes["h_floodplain"];
					// A result above 50 makes the cell thicket, otherwise savanna; the tutorial
					// cell is always savanna.
					int result = Global.Random(0, 101);
					if (result > 50 && cell.ID != _tutorialCell)
					{
						cell.CellLandType = GameContext.Current.CellLandTypes["e_thicket"];
					}
					else
					{
						cell.CellLandType = GameContext.Current.CellLandTypes["e_savanna"];
					}
				}

				// Hills
				if (cell.ID == "MH11" || cell.ID == "MH12" || cell.ID == "MH13" || cell.ID == "MH14" || cell.ID == "MH15" || cell.ID == "MH16" || cell.ID == "MH17" || cell.ID == "MH01" || cell.ID == "MH02" || cell.ID == "MH03" || cell.ID == "MH04" || cell.ID == "MH05")
				{
					cell.CellLandscape = GameContext.Current.CellLandscapes["h_hills"];
					int result = Global.Random(0, 101);
					// The start cell, and every hills cell in easy mode, is grassland. Otherwise a
					// roll of 50 or less gives grassland and anything higher gives wildgrove.
					if (easyMode || (result <= 50 || cell.ID == Global.StartCell))
						cell.CellLandType = GameContext.Current.CellLandTypes["e_grassland"];
					else
						cell.CellLandType = GameContext.Current.CellLandTypes["e_wildgrove"];
				}

				// Shores
				if (cell.ID == "MG02" || cell.ID == "MG04" || cell.ID == "MG05" || cell.ID == "MG06" || cell.ID == "MG07" || cell.ID == "MG08" || cell.ID == "MG09" || cell.ID == "MG13" || cell.ID == "MG15" || cell.ID == "MG20")
				{
					cell.CellLandscape = GameContext.Current.CellLandscapes["h_shore"];

					int result = Global.Random(0, 101);
					// Rolls fall into three bands: 17 or less gives savanna, 18 to 34 thicket, and
					// the rest swamp gathering; for example, 25 gives thicket. The tutorial cell
					// is always savanna.
					if (result <= 17 || cell.ID == _tutorialCell)
					{
						cell.CellLandType = GameContext.Current.CellLandTypes["e_savanna"];
					}
					else if (result <= 34)
					{
						cell.CellLandType = GameContext.Current.CellLandTypes["e_thicket"];
					}
					else
					{
						cell.CellLandType = GameContext.Current.CellLandTypes["e_swamp_gathering"];
					}
				}

				// Each bonus entry of the chosen land type overwrites the productivity of the
				// resource it names.
				foreach (ResourceAmount item in cell.CellLandType.Bonus)
				{
					cell.CellResources[item.ResourceId].Productivity = item.Amount;
				}
			}
		}

		//-------------------------------
		// Egypt
		//-------------------------------

		private void GenerateStrategicResources()
		{
			// Fixed resources go first, so the random groups below see these cells as taken. Each
			// AssignResourcesToCells call gets a fresh list, so a resource such as gold can appear
			// more than once across calls.
			AddResourceTask(GC.Egypt.Cells["ED03"], GC.StrategicResources["master_limestone"]);
			AddResourceTask(GC.Egypt.Cells["ED10"], GC.StrategicResources["travertine"]);
			AddResourceTask(GC.Egypt.Cells["ES02"], GC.StrategicResources["copper"]);
			AddResourceTask(GC.Egypt.Cells["EV01"], GC.StrategicResources["cedar"]);
			AddResourceTask(GC.Egypt.Cells["EV06"], GC.StrategicResources["red_granite"]);
			AddResourceTask(GC.Egypt.Cells["EZ13"], GC.StrategicResources["gneiss"]);

			var randomResources = new List<string> { "gold", "graywacke" };
			AddResourceTask(GC.Egypt.Cells["EV08"], GC.StrategicResources[randomResources.RandomElement()]);

			var randomResources2 = new List<string> { "ebony", "incense" };
			AssignResourcesToCells(randomResources2, new List<string> { "EV13", "EW07", "EZ14" }, 2);

			var randomResources3 = new List<string> { "dye", "gips", "basalt", "natron", "olive_oil" };
			AssignResourcesToCells(randomResources3, new List<string> { "EO01", "EO02", "EO03", "EO04", "EO05", "EO06", "ED01", "ED04", "EV04" }, 3);

			var randomResources4 = new List<string> { "gold", "ivory", "ostrich_feathers" };
			AssignResourcesToCells(randomResources4, new List<string> { "EV10", "EV11", "EV12", "EV13" }, 2);

			var randomResources5 = new List<string> { "master_limestone", "travertine", "quartzite", "olive_oil" };
			// Cell lists overlap between groups: ED01 and ED04 appear here and in group 3, and
			// EV11 and EV13 appear in several groups. Cells filled by an earlier call are skipped
			// by the retry in AssignResourcesToCells.
			AssignResourcesToCells(randomResources5, new List<string> { "ED01", "ED02", "ED04", "ED05", "ED06", "ED07", "ED08", "ED09" }, 3);

			var randomResources6 = new List<string> { "gold", "ivory", "ostrich_feathers" };
			AssignResourcesToCells(randomResources6, new List<string> { "ED11", "ED12", "ED14" }, 2);

			var randomResources7 = new List<string> { "canaan_ceramic" };
			AssignResourcesToCells(randomResources7, new List<string> { "EV02", "EV03" }, 1);

			var randomResources8 = new List<string> { "copper", "incense" };
			AssignResourcesToCells(randomResources8, new List<string> { "ES01", "ES03", "ES04" }, 2);

			var randomResources9 = new List<string> { "master_limestone", "travertine", "quartzite", "gneiss", "graywacke", "copper", "galena" };
			AssignResourcesToCells(randomResources9, new List<string> { "EV05", "EV07", "EV08", "EV09", "EV11", "EV13" }, 3);

			var randomResources10 = new List<string> { "master_limestone", "incense", "basalt", "dye" };
			AssignResourcesToCells(randomResources10, new List<string> { "EZ01", "EZ02", "EZ03", "EZ04", "EZ05", "EZ06", "EZ07", "EZ08", "EZ09", "EZ10", "EZ11", "EZ12", "EZ14", "EZ15" }, 3);
		}

		/// <summary>
		/// Places count resources on distinct cells, drawing each at random and removing every used
		/// resource and cell from the caller's lists, so neither repeats within one call. A cell
		/// that already holds a strategic resource task is retried without counting. The loop ends
		/// only after count placements, so the lists need at least count resources and count free
		/// cells. Example: cells EV10 to EV13 with count 2 still work if EV13 was filled earlier,
		/// because EV10 to EV12 remain.
		/// </summary>
		private void AssignResourcesToCells(List<string> resources, List<string> cells, int count)
		{
			int added = 0;
			while (added < count)
			{
				string randomResource = resources.RandomElement();
				string randomCell = cells.RandomElement();
				if (GC.Egypt.Cells[randomCell].AssignedTasks.Any(x => x.IsStrategicResource))
				{
					continue;
				}

				AddResourceTask(GC.Egypt.Cells[randomCell], GC.StrategicResources[randomResource]);
				resources.Remove(randomResource);
				cells.Remove(randomCell);
				added++;
			}
		}

		/// <summary>
		/// Creates the resource task with its resource id, the dues source, prices copied from the
		/// resource bonus and the explored flag. It then adds the explore-strategic-resource task
		/// only when HasTask reports none on the cell, so repeated resources on one cell do not add
		/// it again.
		/// </summary>
		private void AddResourceTask(CellContext cell, StrategicResource resource)
		{
			var template = new StrategicResourceTaskTemplate(resource, cell);
			TaskTemplate.CreateTaskFrom(template, cell, task =>
			{
				task.StrategicResourceId = resource.Id;
				task.SourceTypeId = "dues";

				foreach (ResourceAmount item in resource.Bonus)
				{
					task.Prices.Add(item.ResourceId, item.Amount);
				}

				task.StrategicResourceExplored = true;
			});

			if (!cell.HasTask("explore_strategic_resource_task"))
			{
				TaskTemplate.CreateTaskFrom<ExploreStrategicResourceTaskTemplate>(cell);
			}
		}

		/// <summary>
		/// Clears used cults, then creates three libyan city societies on cells drawn from the
		/// start cell's helper. Each draw removes its cell, so the three cells are distinct. Armies
		/// start full at ArmyLimit, and easy mode scales the population limit increment by 0.7.
		/// </summary>
		private void InitStartSocieties()
		{
			SocietyController.Instance.ClearUsedCults();
			StartCellsHelper helper = _startSocietyCells[Global.StartCell];
			bool easyMode = GameContext.Current.Bonuses["start_land_paradise"].Selected;
			for (int i = 0, n = 3; i < n; i++)
			{
				var societyCell = helper.GetNextCell();
				SocietyContext society = SocietyController.Instance.CreateSociety("libyan", societyCell, false, string.Empty);
				if (easyMode)
					society.PopulationLimitIncrement *= EasyModePopulationLimitDebuff;
				society.Army = society.ArmyLimit;
			}
		}

		//-------------------------------
		// Tasks
		//-------------------------------
		private void InitStartTasksParams()
		{
			// Each entry pairs a task with the landscape it may appear on, and for some a land
			// type, followed by six amounts as min/max pairs for the paradise, order and hell
			// bonuses. Entries passing a danger value use the animal constructor, where -1 leaves
			// danger unset. Random.value terms fix some maxima when the list is built; for
			// example, the wadi cursed place has an order maximum of 0 or 1.
			_startTasks = new List<StartTaskWrapper>
			{
				//Hippo task
				new StartTaskWrapper(false, "task_hippo_name", new HippoTaskTemplate(), Global.Random(10, 51), "h_river", 0, 1, 1, 1, 1, 2),
				new StartTaskWrapper(false, "task_hippo_name", new HippoTaskTemplate(), Global.Random(10, 51), "h_shore", 0, 1, 1, 2, 2, 3),

				//Bird
				new StartTaskWrapper(true, "task_birds_name", new BirdsTaskTemplate(),-1, "h_shore", 1, 2,1, 2, 1, 1),

				//Crocodile task
				new StartTaskWrapper(false, "task_crocodile_name", new CrocodileTaskTemplate(), Global.Random(10, 31), "h_river",   0, 1, 1, 2, 1, 2),
				
				// Hyenas

				new StartTaskWrapper(false, "task_hyenas_name", new HyenasTaskTemplate(), 50, "h_highlands",   0, 0, 0, 1, 1, 2),
				new StartTaskWrapper(false, "task_hyenas_name", new HyenasTaskTemplate(), 50, "h_wadi",   0, 1, 0, 1, 1, 1),
				new StartTaskWrapper(false, "task_hyenas_name", new HyenasTaskTemplate(), 50, "h_floodplain",   0, 1, 1, 2, 2, 3),
				new StartTaskWrapper(false, "task_hyenas_name", new HyenasTaskTemplate(), 50, "h_hills",   0, 2, 1, 2, 2, 3),
				new StartTaskWrapper(false, "task_hyenas_name", new HyenasTaskTemplate(), 50, "h_shore",   0, 1, 1, 2, 1, 3),

				//Lion
				new StartTaskWrapper(false, "task_lion_name", new LionTaskTemplate(), Global.Random(10, 31), "h_highlands",   0, 0, 1, 2, 2, 3),
				new StartTaskWrapper(false, "task_lion_name", new LionTaskTemplate(), Global.Random(10, 31), "h_wadi",   0, 1, 0, 1, 1, 2),
				new StartTaskWrapper(false, "task_lion_name", new LionTaskTemplate(), Global.Random(10, 31), "h_floodplain",   0, 1, 1, 2, 2, 3),
				new StartTaskWrapper(false, "task_lion_name", new LionTaskTemplate(), Global.Random(10, 31), "h_hills",   0, 1, 1, 2, 2, 3),

				//fish
				new StartTaskWrapper(true, "task_fish_name", new FishTaskTemplate(),-1, "h_river",  2, 2,1, 2, 0, 1),

				//animal
				new StartTaskWrapper(true, "task_antelope_name", new AntelopeTaskTemplate(),-1, "h_highlands",  1, 2,1, 1, 0, 1),
				new StartTaskWrapper(true, "task_antelope_name", new AntelopeTaskTemplate(),-1,"h_wadi",  2, 4, 1, 2, 0, 1),
				new StartTaskWrapper(true, "task_antelope_name", new AntelopeTaskTemplate(),-1,"h_floodplain",  1, 2, 1, 2, 0, 1),
				new StartTaskWrapper(true, "task_antelope_name", new AntelopeTaskTemplate(),-1,"h_hills",  0, 2, 0, 1, 0, 0),

				new StartTaskWrapper(true, "task_urus_name", new UrusTaskTemplate(),-1,"h_highlands",  1, 3, 1, 2, 1, 1),

				//plant
				new StartTaskWrapper(true, "task_acacia_name", new AcaciaTaskTemplate(),"h_highlands",false,  1, 1, 1, 1, 0, 1),
				new StartTaskWrapper(true, "task_acacia_name", new AcaciaTaskTemplate(),"h_hills",false,  1, 2, 1, 2, 0, 1),

				new StartTaskWrapper(true, "task_papyrus_name", new PapyrusTaskTemplate(),"h_shore", "e_swamp_gathering",  1, 2, 1, 2, 0, 1),

				//Savages
				new StartTaskWrapper(true, "task_savages_name", new SavagesTaskTemplate(), "h_hills",false, 2, 3, 1, 2, 1, 1),
				new StartTaskWrapper(true, "task_savages_name", new SavagesTaskTemplate(), "h_highlands",false, 1, 2, 0, 1, 0, 0),

				// Wild Cereals
				new StartTaskWrapper(true, "task_wildcereals_name", new WildCerealsTaskTemplate(),"h_shore",false, 0, 1, 0, 1, 0, 1),
				new StartTaskWrapper(true, "task_wildcereals_name", new WildCerealsTaskTemplate(),"h_floodplain",false, 1, 2, 1, 2, 1, 2),
				new StartTaskWrapper(true, "task_wildcereals_name", new WildCerealsTaskTemplate(),"h_hills",false, 0, 1, 0, 1, 0, 0),

				//abandonedvillage
				new StartTaskWrapper(true, "task_abandonedvillage_name", new AbandonedVillageTaskTemplate(),"h_highlands",false,  2, 3, 1, 2, 1, 1),
				new StartTaskWrapper(true, "task_abandonedvillage_name", new AbandonedVillageTaskTemplate(),"h_hills",false,  2, 3, 1, 2, 1, 1),

				//flint
				new StartTaskWrapper(true, "task_flint_name", new FlintTaskTemplate(),"h_highlands",false,  1, 1, 0, 1, 0, 1),
				new StartTaskWrapper(true, "task_flint_name", new FlintTaskTemplate(),"h_hills",false,  2, 3, 1, 2, 1, 1),

				new StartTaskWrapper(true, "task_fertileland_name", new FertileLandTaskTemplate(),"h_floodplain",false, 2, 3, 1, 3, 0, 1),
				new StartTaskWrapper(true, "task_fertileland_name", new FertileLandTaskTemplate(),"h_shore",false,  0, 1, 0, 1, 0, 1),

				new StartTaskWrapper(true, "task_fertileglade_name", new FertileGladeTaskTemplate(),"h_highlands",false,  1, 2, 1, 1, 0, 1),
				new StartTaskWrapper(true, "task_fertileglade_name", new FertileGladeTaskTemplate(),"h_hills",false,  1, 2, 1, 1, 0, 1),
				new StartTaskWrapper(true, "task_fertileglade_name", new FertileGladeTaskTemplate(),"h_floodplain",false,  2, 3, 1, 3, 1, 2),
				new StartTaskWrapper(true, "task_fertileglade_name", new FertileGladeTaskTemplate(),"h_shore",false,  1, 2, 1, 1, 0, 1),

				//danger
				new StartTaskWrapper(false, "task_cursedplace_name", new CursedPlaceTaskTemplate(),"h_highlands",false,  0, 0, 0, 1, 0, 2),
				new StartTaskWrapper(false, "task_cursedplace_name", new CursedPlaceTaskTemplate(), "h_wadi",false, 0, 0, 0, Random.value < 0.25f ? 1 : 0, 0, Random.value < 0.5f ? 1 : 0),
				new StartTaskWrapper(false, "task_cursedplace_name", new CursedPlaceTaskTemplate(),"h_hills",false,  0, 0, 0, 1, 1, 1),
				new StartTaskWrapper(false, "task_cursedplace_name", new CursedPlaceTaskTemplate(),"h_floodplain",false,  0, 0, 1, 1, 1, 2),
				new StartTaskWrapper(false, "task_cursedplace_name", new CursedPlaceTaskTemplate(),"h_shore",false,  0, 0, 0, 1, 1, 1),
				new StartTaskWrapper(false, "task_cursedplace_name", new CursedPlaceTaskTemplate(),"h_river",false,  0, 0, 0, 1, 1, 1),

				new StartTaskWrapper(true, "task_rivergod_name", new RiverGodTaskTemplate(),"h_river",false, 0, Random.value < 0.5f ? 1 : 0, 0, Random.value < 0.25f ? 1 : 0, 0, Random.value < 0.125f ? 1 : 0),

				new StartTaskWrapper(false, "task_deepquagmire_name", new DeepQuagmireTaskTemplate(), "h_shore","e_swamp_gathering",  0, 1, 1, 2, 2, 3),

				new StartTaskWrapper(true, "task_goodclay_name", new GoodClayTaskTemplate(),"h_shore",true,  1, 2, 1, 2, 0, 1),

				new StartTaskWrapper(true, ThothLandTaskTemplate.TaskName, new ThothLandTaskTemplate(),"h_hills",false,  1, 1, 0, 1, 0, 1),

				new StartTaskWrapper(false, SandLandTaskTemplate.TaskName, new SandLandTaskTemplate(),"h_hills",true, 0, 0, 0, 1, 1, 2),
				new StartTaskWrapper(false, SandLandTaskTemplate.TaskName, new SandLandTaskTemplate(),"h_highlands",true, 0, 1, 1, 2, 2, 3),

				new StartTaskWrapper(true, FlatPlaceTaskTemplate.TaskName, new FlatPlaceTaskTemplate(),"h_hills",false,  1, 2, 1, 1, 0, 1),
			};

			// Sorting on fresh GUIDs shuffles the list.
			_startTasks = _startTasks.OrderBy(s => Guid.NewGuid()).ToList();

			bool micromanagement = Global.GameParamSelected("micromanagement_large_scale_works");

			_totalTasksAmount = 0;
			// Example: hills hyenas has amounts (0, 2, 1, 2, 2, 3), so with the order bonus it
			// draws Global.Random(1, 3), and under micromanagement it may gain one more.
			var selectedBonus = GetSelectedStartBonus();
			foreach (StartTaskWrapper startTask in _startTasks)
			{
				_totalTasksAmount += startTask.RandomizeAmount(selectedBonus, micromanagement);
			}
		}

		/// <summary>
		/// Maps the selected bonus to the index RandomizeAmount uses: paradise 0, order 1, hell 2.
		/// The first selected bonus wins; with none selected it logs an error and falls back to 0.
		/// </summary>
		private int GetSelectedStartBonus()
		{
			if (GC.Bonuses["start_land_paradise"].Selected)
				return 0;
			if (GC.Bonuses["start_land_order"].Selected)
				return 1;
			if (GC.Bonuses["start_land_hell"].Selected)
				return 2;
			Debug.LogError("Unknown start bonus");
			return 0;
		}

		/// <summary>
		/// Spreads the rolled pool over shuffled city cells, excluding the start cell and the
		/// tutorial exploring cell, which get their own tasks afterwards. Up to ten passes run, so
		/// a cell can take more in a later pass while its task count allows. Anything left when the
		/// passes end, or when no cell matches, stays unassigned.
		/// </summary>
		private void AssignStartTasks()
		{
			List<CellContext> notAssignedCells = GC.City.Cells.Values.OrderBy(o => Guid.NewGuid()).ToList();
			notAssignedCells.Remove(GC.City.Cells[Global.StartCell]);
			if (GC.IsTutorialOn)
				notAssignedCells.Remove(GC.City.Cells[Global.GetExploringCellForTutorial()]);

			for (var i = 0; i < 10; i++)
			{
				if (_totalTasksAmount == 0)
					break;

				foreach (CellContext cell in notAssignedCells)
				{
					if (_totalTasksAmount == 0)
						break;

					// Candidates are entries with amount left that fit this cell. Each entry
					// appears once, so a cell takes at most one task per entry per pass.
					List<StartTaskWrapper> tasks = _startTasks.Where(t => t.Amount > 0 && t.CellMatch(cell)).OrderBy(o => Guid.NewGuid()).ToList();
					if (tasks == null || tasks.Count == 0)
						continue;

					for (var idx = 0; idx < tasks.Count; idx++)
					{
						// Priorities are rerolled for each cell. OrderBy is stable, so the GUID
						// shuffle still decides order within a priority, and priority 1 entries,
						// possible only for shore and floodplain, go first.
						tasks[idx].RandomizePriority();
					}

					tasks = tasks.OrderBy(m => m.Priority).ToList();

					for (var idx = 0; idx < tasks.Count; idx++)
					{
						var task = tasks[idx];
						// Adding stops once the cell holds three or more tasks in AssignedTasks,
						// counting any it had before; a cell with two gets one more.
						var taskAmount = (cell.AssignedTasks.Count());
						if (taskAmount > 2) break;

						task.AddTask(cell);
						// Both counters drop together, keeping _totalTasksAmount equal to the sum
						// of the entries' amounts.
						task.Amount--;
						_totalTasksAmount--;
					}
				}
			}

			// These extras are created directly from entries and do not lower Amount or
			// _totalTasksAmount.
			AssignTasksToStartCells(Global.StartCell);
			if (GC.IsTutorialOn)
				AssignTasksToStartCells(Global.GetExploringCellForTutorial());
		}

		/// <summary>
		/// Weight scale for the random pick in GenerateSimpleTasksOnEgyptMap. Cursed lands gets
		/// 0.6667, so its weight is about 1.07 times Random.value with the hell modifier of 1.6,
		/// and about 0.67 times with paradise.
		/// </summary>
		private float GetWeightModifierByName(string id)
		{
			if (id == CursedLandsTaskTemplate.TaskName)
				return 0.6667f;

			return 1f;
		}

		/// <summary>
		/// For each landscape, rolls one task id per eligible cell into a pool, excluding ED03 and
		/// ED01. It then hands pool entries to random cells until either the pool or the cells run
		/// out. A cell can take a second task if it survives the removal roll, and a pull that
		/// repeats the cell's first task is retried.
		/// </summary>
		private void GenerateSimpleTasksOnEgyptMap()
		{
			string[] lands = { "landscape_sea", "landscape_mountains", "h_floodplain", "landscape_savannah", "landscape_desert", "landscape_oasis", "landscape_forest" };
			string[] negatives = { CursedLandsTaskTemplate.TaskName, DriedWellTaskTemplate.TaskName, SwampRegionTaskTemplate.TaskName, SandRegionTaskTemplate.TaskName };
			foreach (string land in lands)
			{
				List<CellContext> cells = GC.Egypt.Cells.Values.Where(x => x.ID != "ED03" && x.ID != "ED01" && x.CellLandscape.ID == land).ToList();
				List<string> tasks = GetEgyptTasksByLand(land);

				if (tasks.Count == 0)
					continue;

				// Negative tasks get Random.value scaled by 1, 1.3 or 1.6 for paradise, order or
				// hell; if several bonuses are selected, the last check wins.
				float modifier = 1f;
				if (GC.Bonuses["start_land_paradise"].Selected)
					modifier = 1f;
				if (GC.Bonuses["start_land_order"].Selected)
					modifier = 1.3f;
				if (GC.Bonuses["start_land_hell"].Selected)
					modifier = 1.6f;

				// One pick per cell: each candidate gets a random weight and the heaviest id is
				// kept, so the pool is as large as the cell count and ids can repeat. Example with
				// hell: cursed lands at Random.value 0.7 weighs 0.6667 × 0.7 × 1.6 ≈ 0.75 and
				// beats a sea fish roll of 0.6.
				List<string> shuffledTasks = cells.Select(x => tasks.Select(t => new { Id = t, Weight = GetWeightModifierByName(t) * (negatives.Contains(t) ? Random.value * modifier : Random.value) }).OrderByDescending(v => v.Weight).First().Id).ToList();

				if (land == "landscape_sea")
				{
					// Sea cells keep only the first four picks.
					shuffledTasks = shuffledTasks.Take(4).ToList();
				}

				// Chance that a cell leaves after its first task: 20, or 30 with micromanagement,
				// checked against Random.Range(1, 100). At 20, a roll of 12 removes the cell and a
				// roll of 45 lets it take a second task.
				int additionalTaskChance = Global.GameParamSelected("micromanagement_large_scale_works") ? 30 : MicromanagementLargeScaleWorksAdditionalTaskChance;

				// Pairs of cell id and task id handed out so far.
				var used = new List<Tuple<string, string>>();

				while (cells.Count > 0 && shuffledTasks.Count > 0)
				{
					CellContext cell = cells.RandomElement();
					string taskId = shuffledTasks.RandomElement();

					string addidionTask = null;
					// EW06 and EW07 swap their pick for pearls half the time; the original id is
					// still removed from the pool below, so the slot is used up.
					if (cell.ID == "EW06" || cell.ID == "EW07")
					{
						if (Random.value > 0.5f)
						{
							addidionTask = taskId;
							taskId = PearlsTaskTemplate.TaskName;
						}
					}

					// Only the cell's first recorded pair is compared; a match restarts the loop
					// with fresh random picks.
					Tuple<string, string> pair = used.FirstOrDefault(x => x.First == cell.ID);
					if (pair != null && pair.Second == taskId)
					{
						continue;
					}

					if (addidionTask != null)
					{
						shuffledTasks.Remove(addidionTask);
					}

					// Any pick that matches a strategic improvement upgrade id is applied as an
					// upgrade; the blocks below create tasks for the template ids.
					StrategicImprovementUpgrade upgrade = GC.StrategicImprovementUpgrades.Values.FirstOrDefault(x => x.Id == taskId);
					if (upgrade != null)
					{
						cell.AddStrategicImprovementUpgrade(upgrade);
					}

					if (taskId == "task_abandonedvillage_name")
						TaskTemplate.CreateTaskFrom<AbandonedVillageTaskTemplate>(cell, task =>
						{
							task.TaskIconId = "icon_double_hut";
						});

					if (taskId == WadiTaskTemplate.TaskName)
					{
						// The bonus is a multiple of 5 between MinBonus/5×5 and MaxBonus/5×5
						// inclusive, because Random.Range excludes its int maximum. With bounds of
						// 10 and 30 it calls Range(2, 7), giving 10 to 30, and a bonus of 15 makes
						// the buff 1.15.
						int bonus = Random.Range(WadiTaskTemplate.MinBonus / 5, (WadiTaskTemplate.MaxBonus / 5) + 1) * 5;
						var template = new WadiTaskTemplate(bonus);
						TaskTemplate.CreateTaskFrom(template, cell, task =>
						{
							task.ExpeditionBonusBuff = 1f + 0.01f * bonus;
						});
					}

					if (taskId == CursedLandsTaskTemplate.TaskName)
					{
						// Same multiple-of-5 rounding as the wadi bonus, over the cursed lands
						// chance bounds.
						int probabilityDebuff = Random.Range(CursedLandsTaskTemplate.MinChance / 5, (CursedLandsTaskTemplate.MaxChance / 5) + 1) * 5;
						var template = new CursedLandsTaskTemplate(probabilityDebuff);
						TaskTemplate.CreateTaskFrom(template, cell);
					}

					if (taskId == DriedWellTaskTemplate.TaskName)
						TaskTemplate.CreateTaskFrom<DriedWellTaskTemplate>(cell);

					if (taskId == PearlsTaskTemplate.TaskName)
						TaskTemplate.CreateTaskFrom<PearlsTaskTemplate>(cell, task =>
						{
							task.SourceTypeId = "dues";
							task.Prices.Add("luxury", PearlsTaskTemplate.BasicAmount);
						});

					if (taskId == PetroglyphTaskTemplate.TaskName)
					{
						TaskTemplate.CreateTaskFrom<PetroglyphTaskTemplate>(cell);
					}

					if (taskId == SeaFishTaskTemplate.TaskName)
						TaskTemplate.CreateTaskFrom<SeaFishTaskTemplate>(cell, task =>
						{
							task.SourceTypeId = "dues";
							task.Prices.Add("food", SeaFishTaskTemplate.BasicAmount);
						});

					if (taskId == SwampRegionTaskTemplate.TaskName)
						TaskTemplate.CreateTaskFrom<SwampRegionTaskTemplate>(cell, task =>
						{
							// The population debuff is applied inside the creation callback.
							cell.AddPopulationModifier(-SwampRegionTaskTemplate.PopulationDebuff);
						});

					if (taskId == SandRegionTaskTemplate.TaskName)
						TaskTemplate.CreateTaskFrom<SandRegionTaskTemplate>(cell);

					// Created only on cells with strategic improvements; otherwise the pick is
					// still removed from the pool without creating a task.
					if (taskId == EgyptImprovementGroup.TaskName && cell.StrategicImprovements.Count > 0)
						TaskTemplate.CreateTaskFrom<EgyptImprovementGroup>(cell);

					shuffledTasks.Remove(taskId);

					// A cell leaves after its second task, because it is already in used, or after
					// its first if the removal roll hits, so no cell gets more than two.
					if (used.Any(x => x.First == cell.ID) || additionalTaskChance >= Random.Range(1, 100))
						cells.Remove(cell);

					used.Add(new Tuple<string, string>(cell.ID, taskId));
				}
			}

			// Fixed upgrades and cataract tasks are added after the landscape passes; ED03 and
			// ED01 were excluded from those passes.
			GC.Egypt.Cells["ED03"].AddStrategicImprovementUpgrade(GC.StrategicImprovementUpgrades["capital"]);
			GC.Egypt.Cells["ED01"].AddStrategicImprovementUpgrade(GC.StrategicImprovementUpgrades["brave_warriors"]);
			GC.Egypt.Cells["EZ13"].AddStrategicImprovementUpgrade(GC.StrategicImprovementUpgrades["magic_stones"]);

			TaskTemplate.CreateTaskFrom<CataractTaskTemplate>(GC.Egypt.Cells["ED11"]);
			TaskTemplate.CreateTaskFrom<CataractTaskTemplate>(GC.Egypt.Cells["ED14"]);
		}

		/// <summary>
		/// Candidate task ids per landscape; mountains and savannah share the same list. Any other
		/// landscape returns an empty list, which the caller skips.
		/// </summary>
		private List<string> GetEgyptTasksByLand(string land)
		{
			var tasks = new List<string>();
			if (land == "landscape_sea")
			{
				tasks.Add(CursedLandsTaskTemplate.TaskName);
				tasks.Add(SeaFishTaskTemplate.TaskName);
			}

			if (land == "landscape_mountains")
			{
				tasks.Add("blessed_land");
				tasks.Add("vantage_land");
				tasks.Add("holy_land");
				tasks.Add("task_abandonedvillage_name");
				tasks.Add(WadiTaskTemplate.TaskName);
				tasks.Add(CursedLandsTaskTemplate.TaskName);
				tasks.Add(DriedWellTaskTemplate.TaskName);
				tasks.Add(PetroglyphTaskTemplate.TaskName);
				tasks.Add(SandRegionTaskTemplate.TaskName);
				tasks.Add(EgyptImprovementGroup.TaskName);
			}

			if (land == "h_floodplain")
			{
				tasks.Add("fertile_land");
				tasks.Add("vantage_land");
				tasks.Add("holy_land");
				tasks.Add("brave_warriors");
				tasks.Add("task_abandonedvillage_name");
				tasks.Add(CursedLandsTaskTemplate.TaskName);
				tasks.Add(PetroglyphTaskTemplate.TaskName);
				tasks.Add(SwampRegionTaskTemplate.TaskName);
				tasks.Add(EgyptImprovementGroup.TaskName);
			}

			if (land == "landscape_savannah")
			{
				tasks.Add("blessed_land");
				tasks.Add("vantage_land");
				tasks.Add("holy_land");
				tasks.Add("task_abandonedvillage_name");
				tasks.Add(WadiTaskTemplate.TaskName);
				tasks.Add(CursedLandsTaskTemplate.TaskName);
				tasks.Add(DriedWellTaskTemplate.TaskName);
				tasks.Add(PetroglyphTaskTemplate.TaskName);
				tasks.Add(SandRegionTaskTemplate.TaskName);
				tasks.Add(EgyptImprovementGroup.TaskName);
			}

			if (land == "landscape_desert")
			{
				tasks.Add("blessed_land");
				tasks.Add("task_abandonedvillage_name");
				tasks.Add(WadiTaskTemplate.TaskName);
				tasks.Add(CursedLandsTaskTemplate.TaskName);
				tasks.Add(DriedWellTaskTemplate.TaskName);
				tasks.Add(PetroglyphTaskTemplate.TaskName);
				tasks.Add(EgyptImprovementGroup.TaskName);
			}

			if (land == "landscape_oasis")
			{
				tasks.Add("fertile_land");
				tasks.Add("vantage_land");
				tasks.Add("holy_land");
				tasks.Add("brave_warriors");
				tasks.Add("task_abandonedvillage_name");
				tasks.Add(CursedLandsTaskTemplate.TaskName);
				tasks.Add(PetroglyphTaskTemplate.TaskName);
				tasks.Add(SwampRegionTaskTemplate.TaskName);
				tasks.Add(EgyptImprovementGroup.TaskName);
			}

			if (land == "landscape_forest")
			{
				tasks.Add("fertile_land");
				tasks.Add("vantage_land");
				tasks.Add("holy_land");
				tasks.Add("brave_warriors");
				tasks.Add("task_abandonedvillage_name");
				tasks.Add(CursedLandsTaskTemplate.TaskName);
				tasks.Add(PetroglyphTaskTemplate.TaskName);
				tasks.Add(EgyptImprovementGroup.TaskName);
			}

			return tasks;
		}

		private void AssignTasksToStartCells(string cellId)
		{
			// Start cell count comes from the bonus: |index − 2| gives 2 for paradise, 1 for order
			// and 0 for hell. The tutorial cell gets Random.Range(0, 3), so 0 to 2.
			int tasksAmount = cellId == Global.StartCell ? Mathf.Abs(GetSelectedStartBonus() - 2) : Random.Range(0, 3);
			if (tasksAmount == 0)
				return;

			string[] allowedTasks = cellId == Global.StartCell ? _startCellTasks : _buildingFriendlyTasks;
			// Only positive, non-animal entries with an allowed name qualify. Matching uses
			// CellLandMatch alone, so the tutorial and start-cell rules in CellMatch do not apply
			// here.
			List<StartTaskWrapper> notAssignedForStartTasks = _startTasks.Where(t => t.MatchStartCellTask() && allowedTasks.Contains(t.Name)).ToList();
			CellContext startCell = GC.City.Cells[cellId];
			List<StartTaskWrapper> validTasks = notAssignedForStartTasks.Where(t => t.CellLandMatch(startCell)).ToList();
			if (validTasks.Count == 0)
				return;

			int maxAttempts = 100;
			while (tasksAmount > 0)
			{
				if (validTasks.Count == 0)
					break;

				// Each pick is removed from validTasks, so an entry is used at most once per cell;
				// the 100-attempt cap also bounds the loop.
				StartTaskWrapper task = validTasks.RandomElement();
				task.AddTask(startCell);
				tasksAmount--;
				validTasks.Remove(task);
				maxAttempts--;

				if (maxAttempts == 0)
					break;
			}
		}

		/// <summary>
		/// Sets base capacity and fortress bonus on every Egypt cell, then landscape, land type and
		/// threat level by ID group. Cells in no group keep their landscape, land type and threat
		/// level. Each cell then gets strategic improvements from its landscape, so this must run
		/// before anything that reads them.
		/// </summary>
		private void GenerateEgyptMap(CellContext[] cells)
		{
			for (int i = 0; i < cells.Length; i++)
			{
				CellContext cell = cells[i];
				cell.BaseCapacity = 1;
				cell.BonusFromFortress = 1f;

				// Floodplain
				if (cell.ID == "ED01" || cell.ID == "ED02" || cell.ID == "ED03" || cell.ID == "ED04" || cell.ID == "ED05" || cell.ID == "ED06" || cell.ID == "ED07" || cell.ID == "ED08" || cell.ID == "ED09" || cell.ID == "ED10" || cell.ID == "ED11" || cell.ID == "ED12" || cell.ID == "ED13" || cell.ID == "ED14")
				{
					cell.CellLandscape = GameContext.Current.CellLandscapes["h_floodplain"];
					if (cell.ID == "ED01" || cell.ID == "ED02")
					{
						cell.CellLandType = GameContext.Current.CellLandTypes["land_floodplain_lower"];
					}
					else
					{
						cell.CellLandType = GameContext.Current.CellLandTypes["land_floodplain"];
					}
					// ED11 to ED14 get threat 2; the other floodplain cells get 1.
					if (cell.ID == "ED11" || cell.ID == "ED12" || cell.ID == "ED13" || cell.ID == "ED14")
					{
						cell.ThreatLevel = 2;
					}
					else
					{
						cell.ThreatLevel = 1;
					}
				}

				// Sea
				if (cell.ID == "EW01" || cell.ID == "EW02" || cell.ID == "EW03" || cell.ID == "EW04" || cell.ID == "EW05" || cell.ID == "EW06" || cell.ID == "EW07")
				{
					cell.CellLandscape = GameContext.Current.CellLandscapes["landscape_sea"];
					cell.CellLandType = GameContext.Current.CellLandTypes["land_sea"];

					// Sea threat runs from 1 to 5, with EW07 highest at 5.
					if (cell.ID == "EW02" || cell.ID == "EW04")
						cell.ThreatLevel = 1;

					if (cell.ID == "EW05")
					{
						cell.ThreatLevel = 2;
					}

					if (cell.ID == "EW06")
					{
						cell.ThreatLevel = 3;
					}

					if (cell.ID == "EW01" || cell.ID == "EW03")
					{
						cell.ThreatLevel = 4;
					}

					if (cell.ID == "EW07")
					{
						cell.ThreatLevel = 5;
					}
				}

				// Savannah
				if (cell.ID == "EZ01" || cell.ID == "EZ02" || cell.ID == "EV02" || cell.ID == "EV03" || cell.ID == "EV04" || cell.ID == "EV06" || cell.ID == "ES03" || cell.ID == "ES04" || cell.ID == "ES01")
				{
					cell.CellLandscape = GameContext.Current.CellLandscapes["landscape_savannah"];
					cell.CellLandType = GameContext.Current.CellLandTypes["land_savannah"];

					if (cell.ID == "EZ01" || cell.ID == "ES01")
					{
						cell.ThreatLevel = 3;
					}

					if (cell.ID == "EZ02" || cell.ID == "EV03" || cell.ID == "EV04" || cell.ID == "EV06" || cell.ID == "EV02")
					{
						cell.ThreatLevel = 2;
					}

					if (cell.ID == "ES03")
					{
						cell.ThreatLevel = 4;
					}

					if (cell.ID == "ES04")
					{
						cell.ThreatLevel = 5;
					}
				}

				// Desert
				if (cell.ID == "EZ03" || cell.ID == "EZ04" || cell.ID == "EZ05" || cell.ID == "EV10" || cell.ID == "EV12" || cell.ID == "EZ06" || cell.ID == "EZ07" || cell.ID == "EZ08" || cell.ID == "EZ09" || cell.ID == "EZ10" || cell.ID == "EZ11" || cell.ID == "EZ12" || cell.ID == "EZ13" || cell.ID == "EZ14" || cell.ID == "EZ15")
				{
					cell.CellLandscape = GameContext.Current.CellLandscapes["landscape_desert"];
					cell.CellLandType = GameContext.Current.CellLandTypes["land_desert"];

					if (cell.ID == "EZ03" || cell.ID == "EZ09" || cell.ID == "EZ11" || cell.ID == "EZ12" || cell.ID == "EZ13" || cell.ID == "EZ15" || cell.ID == "EV10" || cell.ID == "EV12")
					{
						cell.ThreatLevel = 3;
					}

					if (cell.ID == "EZ04" || cell.ID == "EZ05" || cell.ID == "EZ06" || cell.ID == "EZ07" || cell.ID == "EZ10")
					{
						cell.ThreatLevel = 2;
					}

					if (cell.ID == "EZ08" || cell.ID == "EZ14")
					{
						cell.ThreatLevel = 4;
					}
				}

				// Forest
				if (cell.ID == "EV01")
				{
					cell.CellLandscape = GameContext.Current.CellLandscapes["landscape_forest"];
					cell.CellLandType = GameContext.Current.CellLandTypes["land_forest"];

					if (cell.ID == "EV01")
					{
						cell.ThreatLevel = 4;
					}
				}

				// Mountains
				if (cell.ID == "EV05" || cell.ID == "EV07" || cell.ID == "EV08" || cell.ID == "EV09" || cell.ID == "EV11" || cell.ID == "EV13" || cell.ID == "ES02")
				{
					cell.CellLandscape = GameContext.Current.CellLandscapes["landscape_mountains"];
					cell.CellLandType = GameContext.Current.CellLandTypes["land_mountains"];

					if (cell.ID == "ES02")
					{
						cell.ThreatLevel = 2;
					}

					if (cell.ID == "EV07" || cell.ID == "EV08" || cell.ID == "EV09")
					{
						cell.ThreatLevel = 3;
					}

					if (cell.ID == "EV05")
					{
						cell.ThreatLevel = 1;
					}

					if (cell.ID == "EV11" || cell.ID == "EV13")
					{
						cell.ThreatLevel = 4;
					}
				}

				// Oasis
				if (cell.ID == "EO01" || cell.ID == "EO02" || cell.ID == "EO03" || cell.ID == "EO04" || cell.ID == "EO05" || cell.ID == "EO06")
				{
					cell.CellLandscape = GameContext.Current.CellLandscapes["landscape_oasis"];
					cell.CellLandType = GameContext.Current.CellLandTypes["land_oasis"];

					if (cell.ID == "EO05" || cell.ID == "EO06")
					{
						cell.ThreatLevel = 3;
					}
					else
					{
						cell.ThreatLevel = 2;
					}
				}

				GenerateStrategicImprovements(cell);
			}
		}

		/// <summary>
		/// Adds improvements by landscape and cell id. An ED05 floodplain cell gets cultivated
		/// land, barracks, necropolis, settlements, temples and administration. A desert cell gets
		/// only pastures and administration, and a sea cell gets none.
		/// </summary>
		private void GenerateStrategicImprovements(CellContext cell)
		{
			//Cultivated Lands
			if (cell.CellLandscape.ID == "landscape_oasis" || cell.CellLandscape.ID == "h_floodplain" || cell.CellLandscape.ID == "landscape_forest")
				cell.AddStrategicImprovement(GC.StrategicImprovements["cultivated_land"]);

			//Barracks
			if (cell.CellLandscape.ID == "landscape_oasis" || cell.CellLandscape.ID == "h_floodplain" || cell.CellLandscape.ID == "landscape_forest")
				cell.AddStrategicImprovement(GC.StrategicImprovements["barracks"]);

			//Necropolis
			if (_necropolisCells.Any(x => x == cell.ID))
				cell.AddStrategicImprovement(GC.StrategicImprovements["necropolis"]);

			//Pastures
			if (cell.CellLandscape.ID == "landscape_savannah" || cell.CellLandscape.ID == "landscape_desert" || cell.CellLandscape.ID == "landscape_mountains")
				cell.AddStrategicImprovement(GC.StrategicImprovements["pastures"]);

			//Settlements
			if (cell.CellLandscape.ID != "landscape_sea" && cell.CellLandscape.ID != "landscape_desert")
				cell.AddStrategicImprovement(GC.StrategicImprovements["settlements"]);

			//Temples
			if (cell.CellLandscape.ID != "landscape_sea" && cell.CellLandscape.ID != "landscape_desert")
				cell.AddStrategicImprovement(GC.StrategicImprovements["temples"]);

			//Administration
			if (cell.CellLandscape.ID != "landscape_sea")
				cell.AddStrategicImprovement(GC.StrategicImprovements["administration"]);
		}

		/// <summary>
		/// Outside sandbox mode, upper_egypt owns ED04 to ED10. Fixed societies then go on ED01,
		/// ED02, ED03 and the individual cells. Every other non-sea cell outside ED01 to ED10 gets
		/// a random society in shuffled order; in sandbox mode the upper Egypt cells join that
		/// random list.
		/// </summary>
		private void GenerateSocietiesOnEgyptMap()
		{
			bool sandBoxMode = Global.GameParamSelected("company_sandbox");
			if (!sandBoxMode)
			{
				SocietyContext upperEgyptSociety = CreateSociety(GC.Egypt.Cells[_upperEgypt[0]], "upper_egypt");
				// Starts the player relationship with upper_egypt at 70.
				upperEgyptSociety.PlayerRelationship().SetLevelSilent(70);

				for (var i = 1; i < _upperEgypt.Length; i++)
				{
					CellContext cell = GC.Egypt.Cells[_upperEgypt[i]];
					SocietyController.Instance.AddCellToSociety(cell, upperEgyptSociety, true);
					// Joined cells take their population from the region table rather than from
					// the society.
					cell.Population = Global.GetRegionPopulation(cell.ID);
				}
			}

			CreateSociety(GC.Egypt.Cells["ED01"], "ed01_chiefdom");

			CreateSociety(GC.Egypt.Cells["ED02"], "ed02_chiefdom");

			CreateSociety(GC.Egypt.Cells["ED03"], "horus");

			//special cells
			for (int i = 0; i < _individualSocietiesCells.Length; i++)
			{
                CreateSociety(GC.Egypt.Cells[_individualSocietiesCells[i]]);
            }

            // Clickable
            List<CellContext> cellsWithoutSocieties = GC.Egypt.Cells.Values.Where(cell => (!cell.ID.StartsWith("EW", StringComparison.Ordinal) && !cell.ID.StartsWith("ED0", StringComparison.Ordinal) && cell.ID != "ED10")
                && !_individualSocietiesCells.Contains(cell.ID)).OrderBy(o => Guid.NewGuid()).ToList();
			// The filter above drops sea cells, ED01 to ED10 and the individual society cells;
			// ED11 to ED14 stay in.
			if (sandBoxMode)
			{
				cellsWithoutSocieties.AddRange(_upperEgypt.Select(c => GC.Egypt.Cells[c]).ToList());
				cellsWithoutSocieties = cellsWithoutSocieties.OrderBy(o => Guid.NewGuid()).ToList();
			}

			// About a fifth of the cult count, rounded by Mathf.RoundToInt; for example, 12 cults
			// give 2.4, so 2. The first societies created in shuffled order outside ED cells, EV01
			// and EZ02 become non-colonized with relationship 80.
			int fromPercent = Mathf.RoundToInt(GC.SocietyCults.Count * .2f);
			for (var i = 0; i < cellsWithoutSocieties.Count; i++)
			{
				CellContext cell = cellsWithoutSocieties[i];
				SocietyContext society = CreateSociety(cell);

				if (society != null && fromPercent > 0 && !cell.ID.StartsWith("ED", StringComparison.Ordinal) && cell.ID != "EV01" && cell.ID != "EZ02")
				{
					fromPercent--;
					society.NonColonized = true;
					society.PlayerRelationship().SetLevelSilent(80);
				}
			}

			// Cells where CreateSociety returned null try to take a society from a nearby cell.
			for (var i = 0; i < cellsWithoutSocieties.Count; i++)
			{
				CellContext cell = cellsWithoutSocieties[i];
				if (!cell.HasSociety)
					SocietyController.Instance.AddSocietyFromNearCell(cell);
			}

			// Not clickable
			for (var i = 0; i < cellsWithoutSocieties.Count; i++)
			{
				// A still-empty cell joins the first colonizable, non-unique-cult society among
				// the cells GetConnectedCells returns for range 3; if none qualifies, it stays
				// without a society.
				CellContext cell = cellsWithoutSocieties[i];
				if (cell.HasSociety)
					continue;

				var cells = GC.GetConnectedCells(cell.ID, 3);
				foreach (KeyValuePair<string, int> c in cells)
				{
					CellContext newCell = GC.Egypt.Cells[c.Key];
					if (newCell.HasSociety && !newCell.SocietyContext.NonColonized && !SocietyController.UniqueCults.Contains(newCell.SocietyContext.CultId))
					{
						SocietyController.Instance.AddCellToSociety(cell, newCell.SocietyContext);
						break;
					}
				}
			}
		}

		/// <summary>
		/// When no society is created, the cell's population comes from the region table and is cut
		/// to a tenth in mummy mode, so 57 becomes 5. Otherwise the cell copies the society's
		/// population, three cells get a relationship from 0 to 59, and easy mode scales the
		/// population limit increment.
		/// </summary>
		private SocietyContext CreateSociety(CellContext cell, string cultId = "")
		{
			SocietyContext society = SocietyController.Instance.CreateSocietyAtEgyptMap(cell.ID, cultId);
			if (society == null)
			{
				cell.Population = Global.GetRegionPopulation(cell.ID);
				if (Global.GameParamSelected("mode_mummy"))
					cell.Population = Mathf.FloorToInt(cell.Population * .1f);
			}
			else
			{
				cell.Population = society.Population;

				if (cell.ID == "ES01" || cell.ID == "ES02" || cell.ID == "EV04")
				{
					society.PlayerRelationship().SetLevelSilent(Random.Range(0, 60));
				}
				
				bool easyMode = GameContext.Current.Bonuses["start_land_paradise"].Selected;
				if (easyMode) 
					society.PopulationLimitIncrement *= EasyModePopulationLimitDebuff; 
			}

			return society;
		}

		/// <summary>
		/// On the city map, spares the start cell, the tutorial or random neighbour cell, and cells
		/// with a society, and puts mummies on the rest. On the Egypt map, spares ED03, water
		/// cells, and one random cell from each group sharing a GetConnectedCells value of 2 or
		/// more. ED03 itself gets a mummy count and a mummy task.
		/// </summary>
		private void GenerateMummyTasks()
		{
			string startCell = Global.StartCell;
			// Without a tutorial cell, one cell from GetConnectedCells(startCell, 1) is chosen at
			// random to stay free of mummies.
			string tutorialCell = string.IsNullOrEmpty(_tutorialCell) ? GC.GetConnectedCells(startCell, 1).Select(x => x.Key).ToList().RandomElement() : _tutorialCell;

			foreach (CellContext cell in GC.City.Cells.Values)
			{
				if (cell.ID == tutorialCell || cell.ID == startCell || cell.HasSociety)
					continue;

				Global.AddMummyToCell(cell);
			}

			IEnumerable<IGrouping<int, string>> grouping = GC.GetConnectedCells("ED03", 10).GroupBy(g => g.Value, g => g.Key);
			var nominations = new List<string>();
			foreach (IGrouping<int, string> g in grouping)
			{
				if (g.Key < 2)
				{
					continue;
				}

				nominations.Add(g.ToArray().RandomElement());
			}

			foreach (CellContext cell in GC.Egypt.Cells.Values)
			{
				if (cell.ID == "ED03" || nominations.Contains(cell.ID) || cell.CellLandscape.ID == "h_river" || cell.CellLandscape.ID == "landscape_sea" || cell.CellLandType.ID == "e_purewater" || cell.CellLandType.ID == "land_sea")
					continue;

				Global.AddMummyToCell(cell);
			}

			CellContext horusCell = GC.Egypt.Cells["ED03"];
			horusCell.MummiesCount = Global.GetMummyCount(3);
			var horusMummyTemplate = new MummyTaskTemplate(horusCell);
			TaskTemplate.CreateTaskFrom(horusMummyTemplate, horusCell);
		}

		//-------------------------------
		// Classes
		//-------------------------------

		private class StartTaskWrapper
		{
			/// <summary>
			/// Amount is how many of this task remain to be handed out; Priority is rerolled per
			/// cell by RandomizePriority.
			/// </summary>
			public int Amount;
			public readonly string Name;
			public int Priority;

			private readonly string _landscapeId;
			private readonly string _landId;
			/// <summary>
			/// Set only by the animal constructor; a value of 0 or below leaves the task's danger
			/// untouched.
			/// </summary>
			private float _danger;
			/// <summary>
			/// Six values: min/max pairs for bonus indexes 0, 1 and 2.
			/// </summary>
			private int[] _amounts;
			private TaskTemplateSource _template;
			private bool _animalTask;
			private bool _checkLand;
			private bool _positiveTask;
			private bool _disableByTutorial;

			//for city map init
			public StartTaskWrapper(bool positiveTask, string name, TaskTemplateSource template, string landscapeId, string landId, params int[] amount)
			{
				// Landscape-plus-land-type constructor: sets _checkLand so CellLandMatch also
				// requires landId.
				Name = name;
				_landscapeId = landscapeId;
				_amounts = amount;
				_template = template;
				_landId = landId;
				_positiveTask = positiveTask;
				_checkLand = true;
			}

			public StartTaskWrapper(bool positiveTask, string name, TaskTemplateSource template, string landscapeId, bool disableByTutorial, params int[] amount)
			{
				// Landscape-only constructor; disableByTutorial keeps the entry off the tutorial
				// cell in CellMatch.
				Name = name;
				_landscapeId = landscapeId;
				_amounts = amount;
				_template = template;
				_positiveTask = positiveTask;
				_disableByTutorial = disableByTutorial;
			}

			//for animal tasks
			public StartTaskWrapper(bool positiveTask, string name, TaskTemplateSource template, float danger, string landscapeId, params int[] amount)
			{
				// Animal constructor: its tasks are created endless with a random relationship,
				// plus danger when it is positive.
				Name = name;
				_landscapeId = landscapeId;
				_amounts = amount;
				_template = template;
				_danger = danger;
				_positiveTask = positiveTask;
				_animalTask = true;
			}

			/// <summary>
			/// Draws Amount from the pair for the bonus index, passing max + 1 as the upper bound.
			/// Under micromanagement, non-animal entries gain one when Random.Range(1, 100) rolls
			/// above 20: a roll of 40 adds one, 15 does not. An unknown index logs an error and
			/// uses the paradise pair.
			/// </summary>
			public int RandomizeAmount(int selectedBonus, bool additionalTask)
			{
				switch (selectedBonus)
				{
					case 0:
						Amount = Global.Random(_amounts[0], _amounts[1] + 1);
						break;
					case 1:
						Amount = Global.Random(_amounts[2], _amounts[3] + 1);
						break;
					case 2:
						Amount = Global.Random(_amounts[4], _amounts[5] + 1);
						break;
					default:
						Debug.LogError("Undefined start bonus selected: " + selectedBonus);
						Amount = Global.Random(_amounts[0], _amounts[1] + 1);
						break;
				}

				if (!_animalTask && additionalTask && MicromanagementLargeScaleWorksAdditionalTaskChance < Random.Range(1, 100))
					Amount++;

				return Amount;
			}

			/// <summary>
			/// Requires a landscape match, plus a land type match where set. The start and tutorial
			/// cells accept only positive entries, and the tutorial cell also rejects entries
			/// flagged disableByTutorial.
			/// </summary>
			public bool CellMatch(CellContext cell)
			{
				if (!CellLandMatch(cell))
					return false;

				bool isTutorialCell = cell.ID == _tutorialCell;

				if (cell.ID == Global.StartCell || isTutorialCell)
				{
					if (!_positiveTask)
						return false;
				}

				if (isTutorialCell && _disableByTutorial)
					return false;

				return true;
			}

			public bool CellLandMatch(CellContext cell)
			{
				// Land type is compared only for entries built with a land id.
				if (_checkLand && cell.CellLandType.ID != _landId)
					return false;
				if (cell.CellLandscape.ID != _landscapeId)
					return false;
				return true;
			}

			/// <summary>
			/// Animal tasks become endless, with relationship from Global.Random(1, 76), and get
			/// danger only when it is positive.
			/// </summary>
			public void AddTask(CellContext cell)
			{
				if (!_animalTask)
				{
					TaskTemplate.CreateTaskFrom(_template, cell);
				}
				else
				{
					TaskTemplate.CreateTaskFrom(_template, cell, cellTask =>
					{
						cellTask.Endless = true;
						cellTask.Characteristics[CharacteristicType.Relationship] = Global.Random(1, 76);
						if (_danger > 0)
							cellTask.Characteristics[CharacteristicType.Danger] = _danger;
					});
				}
			}

			public bool MatchStartCellTask()
			{
				// Entries eligible for start-cell extras: positive and not animal.
				return !_animalTask && _positiveTask;
			}

			public void RandomizePriority()
			{
				// Shore and floodplain entries get priority 1 a quarter of the time, which sorts
				// them first in AssignStartTasks; all others stay at 2.
				if (_landscapeId != "h_shore" && _landscapeId != "h_floodplain")
				{
					Priority = 2;
				}
				else
				{
					Priority = Random.value < 0.25f ? 1 : 2;
				}
			}
		}

		private class StartCellsHelper
		{
			/// <summary>
			/// Aliases the notRandomCells list given to the constructor, which the constructor then
			/// grows.
			/// </summary>
			public List<string> StartCells;

			/// <summary>
			/// Builds the pool from the fixed cells, one random pick from randomCells and, when
			/// given, one from additionalRandomCells. For example, MH12 ends with MH02, MH04 and
			/// one of MS08 or MH16.
			/// </summary>
			public StartCellsHelper(List<string> randomCells, List<string> notRandomCells, List<string> additionalRandomCells = null)
			{
				StartCells = notRandomCells;
				StartCells.Add(randomCells.RandomElement());
				if (additionalRandomCells != null)
				{
					StartCells.Add(additionalRandomCells.RandomElement());
				}
			}

			public string GetNextCell()
			{
				// Returns a random remaining cell and removes it, so repeated calls never repeat a
				// cell; three calls exhaust each configured pool.
				string startCell = StartCells.RandomElement();
				StartCells.Remove(startCell);
				return startCell;
			}
		}
	}
}
