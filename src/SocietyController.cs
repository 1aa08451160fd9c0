/*
 * Runs the non-player societies on the city and Egypt maps. It creates them with a cult drawn from
 * their cell's activities, attaches and detaches cells, spreads their population over nearby cells
 * each turn, and tears a society down when it loses its cells. One shared instance keeps the list
 * of cults already handed out, and new societies avoid those until ClearUsedCults is called. Turn
 * advances every non-player society and lets each city-map society build one queued improvement
 * and clear one wild cell before its workers are redistributed; societies left with no cells are
 * removed after the loop. Static helpers compute what a cell yields to the player from trade,
 * tribute or dues, and the enemy-union methods mark, list, rank and disband allied societies.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SocietyController
{
	/// <summary>
	/// Cult IDs kept out of random selection by GetPossibleCults, GetCultsBySpeciality,
	/// GenerateCult and GetRandomCult. AddSocietyFromNearCell also refuses to merge a cell into a
	/// society with one of these cults.
	/// </summary>
	public static readonly string[] UniqueCults = new[] { "upper_egypt", "ed01_chiefdom", "ed02_chiefdom", "ed03_chiefdom", "horus", "falcon", "upper_egypt_1", "upper_egypt_2", "middle_egypt_1", "middle_egypt_2", "middle_egypt_3", "lower_egypt_1", "lower_egypt_2", "sea_people", "aliens" };

	/// <summary>
	/// Each construction replaces the shared instance, so Instance returns the most recently built
	/// controller.
	/// </summary>
	public SocietyController()
	{
		_instance = this;
	}

	private static SocietyController _instance;

	public static SocietyController Instance
	{
		get { return _instance ?? (_instance = new SocietyController()); }
	}

	/// <summary>
	/// Resolved on every access, so it follows whichever GameContext is current rather than the one
	/// present at construction.
	/// </summary>
	public static GameContext GameContext { get { return global::GameContext.Current; } } 

	/// <summary>
	/// Cult IDs already handed out by GenerateCult. CreateRebelSociety reads this list but never
	/// adds to it, and only ClearUsedCults empties it.
	/// </summary>
	private List<string> _usedCults = new List<string>();
	/// <summary>
	/// Buffer reused by Turn: it collects IDs of societies left with no cells, which are removed
	/// once the loop ends.
	/// </summary>
	private List<string> _societiesToRemove = new List<string>();

    /// <summary>
    /// Source type a cell resource goes back to once no society owns it (ReturnCellSourceId), and
    /// the fallback of GetSourceTypeByControl.
    /// </summary>
    public const string DefaultSourceTypeId = "cells";

	/// <summary>
	/// Share of the tax modifier that a Dependent society's cell yields. With TaxesModifier 1 and
	/// no blockade, a dependent cell returns 0.3, while a Controlled one returns the full 1.
	/// </summary>
	public const float DependentSocietyDues = 0.3f;
	/// <summary>
	/// Task names that mark a player attack on a cell; CancellPlayerAttacks cancels every one of
	/// these it finds.
	/// </summary>
	private readonly string[] _playerAttackingTasks = new[] { "task_raid_society_name", "task_subjugation_society_name", "task_annexation_society_name" };

	public void ClearUsedCults()
	{
		_usedCults.Clear();
	}

	public void Turn()
	{
		// Read once per turn. In this mode, city-map societies still build and clear land, but
		// their workers are not redistributed.
		bool mummyMode = Global.GameParamSelected("mode_mummy");
		_societiesToRemove.Clear();
		// ToList takes a snapshot, so PlaceWorkers can remove a society that has no origin cell
		// during the loop without breaking enumeration.
		foreach (var societyContext in GameContext.Societies.Values.ToList())
		{
			if (societyContext.PlayerSociety)
				continue;
			societyContext.Turn();
			var cells = societyContext.GetSocietyCells();
			// A society with no cells left is queued for removal and gets no improvement, clearing
			// or worker placement.
			if (cells.Count == 0)
			{
				_societiesToRemove.Add(societyContext.SocietyId);
				continue;
			}
			// Improvements, land clearing and worker placement apply only to city-map societies;
			// Egypt-map societies only get their own Turn.
			if (societyContext.IsOnCityMap)
			{
				if (!string.IsNullOrEmpty(societyContext.CurrentImprovementId))
				{
					var improvement = GameContext.Improvements[societyContext.CurrentImprovementId];
					// For a cemetery, cells with the h_hills landscape are passed over.
					var ignoredLandscape = societyContext.CurrentImprovementId == "cemetery" ? "h_hills" : string.Empty;
					// Picks the first society cell whose landscape the improvement allows and that
					// has no improvement yet, so cell order decides which cell is chosen.
					var cuneiformCell = cells.FirstOrDefault(x => improvement.Landscapes.Contains(x.CellLandscape.ID) && x.CellLandscape.ID != ignoredLandscape && !x.HasAnyImprovement);
					if (cuneiformCell != null)
					{
						CreateImprovement(cuneiformCell, improvement);
					}
					// The queued improvement is consumed this turn whether or not a fitting cell
					// was found.
					societyContext.CurrentImprovementId = null;
				}
				if (societyContext.RemoveThickets)
				{
					// Only the first matching wild cell is cleared per turn, so a society holding
					// several clears them one turn at a time.
					var cell = cells.FirstOrDefault(x => x.CellLandType.ID == "e_wildgrove" || x.CellLandType.ID == "e_thicket" || x.CellLandType.ID == "e_swamp_gathering" || x.CellLandType.ID == "e_swamp_hunting");
					if (cell != null)
					{
						RemoveThickets(cell);
					}
				}

				if (!mummyMode)
					PlaceWorkers(societyContext, cells);
			}
		}
		foreach (var societyId in _societiesToRemove)
		{
			RemoveSociety(societyId);
		}
	}


	/// <summary>
	/// Same as PlayerAttackSociety, but the combat result goes to an empty callback.
	/// </summary>
	private void ShowCombatDialogue(SocietyContext society, CellContext cell, string attackReasonType)
	{
		var locker = new GameEvent();
		EffectQueue.Add(locker, () =>
			{
				MapDragController.Instance.LookTo(locker, cell, 1f);
				CombatController.Instance.Initialize(locker, society, cell, attackReasonType, res => { });
			});
	}

	/// <summary>
	/// The camera move and the combat run when EffectQueue reaches this entry, both sharing one
	/// GameEvent as the locker. The society is read from the cell at queue time, not when the
	/// effect runs.
	/// </summary>
	public void PlayerAttackSociety(CellContext cell, string attackReasonType, System.Action<CombatResult> onCombatComplete)
	{
		var society = cell.SocietyContext;
		var locker = new GameEvent();
		EffectQueue.Add(locker, () =>
		{
			MapDragController.Instance.LookTo(locker, cell, 1f);
			CombatController.Instance.Initialize(locker, society, cell, attackReasonType, onCombatComplete);
		});
	}


	/// <summary>
	/// Only a hostile society can attack, and only if the player's army is not above twice its own:
	/// society army 10 with player 21 gives false, while player 20 goes on to the roll. The chance
	/// is about 60% for gathering or hunting, else 85% for fishing or cattle breeding, else 95%.
	/// </summary>
	private bool ShouldAttackPlayer(SocietyContext society)
	{
		var relationship = society.FindRelationship("player");
		if (relationship.RelationshipId != "hostile" || (GameContext.Army > society.Army * 2))
			return false;
		if (society.Activities.Any(a => a == "gathering" || a == "hunting"))
			return Random.value > 0.4f;
		if (society.Activities.Any(a => a == "fishing" || a == "cattle_breeding"))
			return Random.value > 0.15f;
		return Random.value > 0.05f;
	}

	/// <summary>
	/// Places workers as usual, but first pins amount NPCs on target. If target's society is
	/// unknown, an error is logged and nothing changes.
	/// </summary>
	public void PlaceWorkersToDefendCell(CellContext target, int amount)
	{
		if (!GameContext.Societies.ContainsKey(target.SocietyId))
		{
			Debug.LogError("Society does not exist: " + target.SocietyId);
			return;
		}
		var society = GameContext.Societies[target.SocietyId];
		var cells = society.GetSocietyCells();
		PlaceWorkers(society, cells, new Dictionary<CellContext, int> { { target, amount } });
	}

	public SocietyContext FindSocietyAttackedCell(CellContext cell)
	{
		// Searches live societies first, skipping the horus cult, then removed societies with no
		// cult filter, so a cell attacked by a society that has since been removed is still
		// attributed. Returns null if neither search matches.
		var society = GameContext.Societies.Values.FirstOrDefault(x => x.AttackedCells.Contains(cell.ID) && x.CultId != "horus");
		if (society == null)
			society = GameContext.RemovedSocieties.Values.FirstOrDefault(x => x.AttackedCells.Contains(cell.ID));
		return society;
	}

	/// <summary>
	/// Redistributes a city-map society's population. Every listed cell is zeroed, the origin takes
	/// one NPC, an optional defended cell takes its fixed amount, and the rest fill the
	/// best-weighted connected cells up to each one's capacity. Listed cells left empty are dropped
	/// from the society unless they have workers or an improvement. The passed cells list is
	/// modified.
	/// </summary>
	private void PlaceWorkers(SocietyContext society, List<CellContext> cells, Dictionary<CellContext, int> defendedCells = null)
	{
		if (!society.IsOnCityMap)
			return;

		// Counts are reset first, so after this call they come only from this pass.
		for (int i = 0; i < cells.Count; i++)
				cells[i].NpcAmount = 0;

		int population = society.Population;
		// A society with no population still keeps one NPC on its origin, unless it is already
		// among the removed societies, in which case placement stops.
		if (population <= 0)
		{
            if (!GameContext.RemovedSocieties.ContainsKey(society.SocietyId))
            {
				population = 1;	
            }
            else
            {
			    Debug.LogErrorFormat("Society has no population: {0} cell: {1}", society.CultName, society.GetSocietyOriginCell().ID);
			    return;
            }
		}
		var originCell = society.GetSocietyOriginCell();
		if (originCell == null)
		{
			Debug.LogError("Society has no origin cell " + society.SocietyId);
			RemoveSociety(society.SocietyId);
			return;
		}

		// The origin is taken out of cells so the cleanup loop at the end never detaches it.
		if (cells.Contains(originCell))
			cells.Remove(originCell);
		originCell.NpcAmount = 1;
		// The origin's NPC counts against the population: a population of 5 leaves 4 to place.
		population--;
					
		// Candidates lie within FindConnectedCellsDepth steps of the origin and pass
		// FilterCityMapCells. They are sorted by GetCellWeight, highest first.
		var connectedCells = GameContext.GetConnectedCells(originCell.ID, society.FindConnectedCellsDepth)
			.Select(x => new { Cell = GameContext.FindCell(x.Key), Depth = x.Value })
			.Where(x => FilterCityMapCells(x.Cell, society.SocietyId))
			.OrderByDescending(x => GetCellWeight(society, x.Cell, cells, x.Depth))
			.ToList();


		// When every candidate is already owned, the search radius grows by one for the next
		// placement so the society can expand. An empty candidate list also passes TrueForAll, so
		// the radius grows then too.
		if (connectedCells.TrueForAll(c => c.Cell.SocietyId == society.SocietyId))
			society.FindConnectedCellsDepth++;

		// Only the first entry is used. On the origin, amount includes the NPC already placed:
		// amount 3 with 4 left to place leaves 2. Elsewhere the full amount is taken, and the cell
		// is dropped from the candidates and from cells so neither the loop nor the cleanup
		// touches it.
		if (defendedCells != null)
		{
			var cell = defendedCells.Keys.First();
			var amount = defendedCells.Values.First();
			cell.NpcAmount = amount;
			if (cell == originCell)
				population -= (amount - 1); //minus originCell
			else
			{
				population -= amount;
				connectedCells.RemoveAll(x => x.Cell == cell);
				cells.Remove(cell);
			}
		}

		int i2 = 0;
		// The index advances only when a cell reaches Capacity or is skipped, so each cell takes
		// NPCs until full. With capacity 2 and 3 to place, the first cell gets 2 and the second
		// gets 1.
		while (population > 0 && i2 < connectedCells.Count)
		{
			var cell = connectedCells[i2].Cell;

			// A cell whose improvement task has made progress is passed over; at zero progress the
			// task is cancelled and the society works the cell.
			if (cell.ImprovementInProgress())
			{
				var taskCtx = cell.FindTask("task_improvement_progress_name");
				if (taskCtx.Progress > 0)
				{
					i2++;
					continue;
				}
                cell.CancelTask(cell.FindTask("task_improvement_progress_name"), true, true);
			}

			// An unowned candidate joins the society, which also gives it a create-society task.
			if (string.IsNullOrEmpty(cell.SocietyId))
				AddCellToSociety(cell, society);
			cell.NpcAmount++;

			if (cell.NpcAmount == cell.Capacity)
				i2++;

			population--;
			if (cells.Contains(cell))
				cells.Remove(cell);

			// Non-independent societies reveal unexplored cells they spread into, running the
			// explore event and adding a notification.
			if (society.ControlType != SocietyControlType.Independent && !cell.IsExplored)
			{
				cell.Explore();
                GameContext.RunEvent("ExploreManager", cell);
				UserInterfaceProvider.AddNotification(cell, "icon_wedjat_blue", "menu_green", string.Empty,
					LocalizationManager.Get("notification_explore_done_text"), 1);
			}
		}
		// Remaining cells got no NPC this pass. Those with workers or an improvement stay with the
		// society with one NPC; the rest are detached, which removes the whole society if it was
		// its last cell.
		foreach (var cell in cells)
		{
			if (cell.WorkersCount > 0 || cell.HasAnyImprovement)
			{
				if (cell.NpcAmount < 1)
					cell.NpcAmount = 1;
				continue;
			}
			RemoveSociety(cell);
		}
	}

	/// <summary>
	/// Accepts a cell that is unowned or owned by societyId and has no workers, unless it is
	/// unowned and carries an improvement. Cells of other societies are always rejected.
	/// </summary>
	private bool FilterCityMapCells(CellContext x, string societyId)
	{
		bool cellHasMarshalledBuilding = string.IsNullOrEmpty(x.SocietyId) && x.HasAnyImprovement;
		return (string.IsNullOrEmpty(x.SocietyId) || x.SocietyId == societyId) && !cellHasMarshalledBuilding && x.WorkersCount == 0;
	}

	private bool FilterEgyptMapCells(CellContext x, string societyId)
	{
		return x.SocietyId == societyId;
	}

	/// <summary>
	/// Expansion score. An already-held cell gets +100 if it has workers or an improvement, else
	/// +0.1; a land activity the society practises adds 2, otherwise 1. That subtotal is doubled at
	/// depth 1 or multiplied by 2.5 beyond it, then food, 0.8 times production, luxury, culture and
	/// authority productivity are added. A held empty cell with a matching activity at depth 1 and
	/// food 2 scores (0.1+2)*2+2 = 6.2.
	/// </summary>
	private float GetCellWeight(SocietyContext society, CellContext cell, List<CellContext> prevCells, int depth)
	{
		float result = 0;
		if (prevCells.Contains(cell))
		{
			if (cell.WorkersCount > 0 || cell.HasAnyImprovement)
				result += 100;
			else
				result += 0.1f;
		}
		if (society.Activities.Any(x => x == cell.CellLandType.Activity))
			result += 2;
		else
			result++;

		if (depth > 1)
			result += result * 1.5f;
		else
			result += result;

		result += cell.CellResources["food"].Productivity;
		result += cell.CellResources["production"].Productivity * 0.8f;
		result += cell.CellResources["luxury"].Productivity + cell.CellResources["culture"].Productivity + cell.CellResources["authority"].Productivity;

		return result;
	}

	/// <summary>
	/// Null input means no cancel. A society already gone from Societies cancels. So do Dependent,
	/// Controlled or friendly societies, and those with no army for this attack. An attack on a
	/// non-city cell other than ED03 that is held by an Independent society is also cancelled.
	/// </summary>
	public static bool ShouldSocietyCancelAttack(SocietyContext society, string attackReason, CellContext attackedCell)
	{
		if (society == null || attackedCell == null)
			return false;
        if (!GameContext.Current.Societies.ContainsKey(society.SocietyId))
            return true;
		if (society.ControlType == SocietyControlType.Dependent || society.ControlType == SocietyControlType.Controlled)
			return true;
		if (!attackedCell.CityCell && attackedCell.ID != "ED03" && attackedCell.HasSociety && attackedCell.SocietyContext.ControlType == SocietyControlType.Independent)
			return true;
		var relationship = society.PlayerRelationship();
		if (relationship.RelationshipId == "friendly")
			return true;

		if (society.GetAttackArmyCount(playerAttacker: false, attackReason: attackReason, attackedCell: attackedCell) == 0)
			return true;
		return false;
	}

	/// <summary>
	/// Resolves a ChangeLandEffect on the cell immediately instead of queueing it on EffectQueue.
	/// </summary>
	private void RemoveThickets(CellContext cell)
	{
		var effect = new ChangeLandEffect();
		effect.Initialize(new EffectParameters { Source = new Events.CellSource { Cell = cell } });
		effect.Resolve();
	}

	/// <summary>
	/// Clears the land, then creates a completed-improvement task with source builds, pricing each
	/// bonus resource at its amount plus the global absolute bonus for that improvement. Every task
	/// marked CancelableByImprovement is then cancelled; the task list is copied to an array first
	/// so cancelling during the loop is possible.
	/// </summary>
	public void CreateImprovement(CellContext cell, Improvement improvement)
	{
		RemoveThickets(cell);

		var completedTask = new ImprovementCompletedTaskTemplate(improvement);
		TaskTemplate.CreateTaskFrom(completedTask, cell, task =>
		{
			task.SourceTypeId = "builds";
			foreach (var resourcePrice in improvement.Bonus)
				task.Prices.Add(resourcePrice.ResourceId, resourcePrice.Amount + Global.GetAbsoluteBonusToImprovement(improvement.Id));
		});

		var tasks = cell.AssignedTasks.ToArray();
		foreach (var cellTask in tasks)
		{
			if (cellTask.CancelableByImprovement)
				cell.CancelTask(cellTask, false, true);
		}
	}

	public SocietyContext CreateSocietyAtEgyptMap(string cellId, string cultId = "")
	{
		var societyTemplateId = Global.GetSocietyTemplateIdAtEgyptMap(cellId);
		return CreateSociety(societyTemplateId, cellId, true, cultId);
	}

	/// <summary>
	/// Returns null if the cell is already an origin or owned, or if no cult can be generated. The
	/// society is registered in Societies before the cell is marked as origin and given its society
	/// task.
	/// </summary>
	public SocietyContext CreateSociety(string societyTemplateId, string cellId, bool egyptMap, string cultId = "")
	{
		var cells = egyptMap ? GameContext.Egypt.Cells : GameContext.City.Cells;
		var cell = cells[cellId];
		if (cell.IsSocietyOrigin || cell.HasSociety)
		{
			Debug.LogError("Cell already has society " + cell.ID);
			return null;
		}
		var activities = Global.GetCellSocialActivities(cell, egyptMap);
		// A cult is generated, and recorded as used, only when none is passed; an explicit cultId
		// is never added to _usedCults.
		if (string.IsNullOrEmpty(cultId))
		{
            var cult = GenerateCult(activities, cell, egyptMap);
            if (cult == null)
                return null;
			cultId = cult.ID;
		}

		// Population comes from the region on the Egypt map and is 1 on the city map. A value
		// below 1 is logged and raised to 1.
		var population = egyptMap ? Global.GetRegionPopulation(cell.ID) : 1;
		if (population < 1)
		{
			Debug.LogError(cellId);
			population = 1;
		}
		// The paradise start bonus passes 33 instead of 1 as the population modifier.
		var paradisePopMod = GameContext.Current.Bonuses["start_land_paradise"].Selected ? 33 : 1;
		var societyContext = SocietyContextCreator.CreateContext(societyTemplateId, egyptMap, cultId, cell, activities, population, paradisePopMod);

		GameContext.Societies.Add(societyContext.SocietyId, societyContext);
		
		cell.SetSocietyOriginSilently(true);
		AddSocietyTask(cell, societyContext, egyptMap);

		return societyContext;
	}

	/// <summary>
	/// Unique cults and cults already used are never picked. The chosen cult is recorded, so each
	/// cult founds at most one society until ClearUsedCults. With no cult left, an Egypt-map cell
	/// joins a neighbouring society, and null is returned.
	/// </summary>
	private SocietyCultContext GenerateCult(List<string> activities, CellContext cell, bool egyptMap)
	{
		var cells = egyptMap ? GameContext.Current.Egypt.Cells : GameContext.Current.City.Cells;
		var possibleCults = GetPossibleCults(activities, cell, egyptMap);
		var freeCults = possibleCults.Where(cult =>
		{
			return
				!_usedCults.Any(s => s == cult.ID) &&
					!UniqueCults.Contains(cult.ID);
		}).ToList();

		if (freeCults.Count == 0)
		{
			if (egyptMap)
				AddSocietyFromNearCell(cell);
			return null;
		}

		// The variable named cultId holds a cult context; its ID is what gets recorded.
		var cultId = freeCults[Random.Range(0, freeCults.Count)];
		_usedCults.Add(cultId.ID);

		return cultId;
	}

    /// <summary>
    /// Joins the cell to the first depth-1 neighbour owned by a colonized society with a non-unique
    /// cult that lies on the same EgyptCellAtLeftShore side. The order from GetConnectedCells
    /// decides among several matches, and with no match the cell stays as it is.
    /// </summary>
    public void AddSocietyFromNearCell(CellContext cell)
    {
        var leftShore = Global.EgyptCellAtLeftShore(cell.ID);
        var toAddCells = GameContext.GetConnectedCells(cell.ID, 1);
        foreach (var cellDepthPair in toAddCells)
        {
            var toAddCell = GameContext.Egypt.Cells[cellDepthPair.Key];
            if (toAddCell.HasSociety && !toAddCell.SocietyContext.NonColonized && !UniqueCults.Contains(toAddCell.SocietyContext.CultId) && leftShore == Global.EgyptCellAtLeftShore(cellDepthPair.Key))
            {
                AddCellToSociety(cell, toAddCell.SocietyContext);
                break;
            }
        }
    }

	/// <summary>
	/// Builds a society straight from a model instead of SocietyContextCreator. It gets a fresh
	/// GUID, the given army, population equal to its limit, Independent control, and a random
	/// player relationship value between 1 and 10.
	/// </summary>
	public SocietyContext CreateRebelSociety(int army, int population, string cellId, bool egyptMap, string cultId = "")
	{
		var societyTemplateId = egyptMap ? Global.GetSocietyTemplateIdAtEgyptMap(cellId) : "egyptians";
		var cells = egyptMap ? GameContext.Current.Egypt.Cells : GameContext.Current.City.Cells;
		var cell = cells[cellId];
		var activities = Global.GetCellSocialActivities(cell, egyptMap);

		// Tries unused possible cults first, then any unused cult, then every cult. The last two
		// tiers do not exclude UniqueCults, and the chosen cult is not added to _usedCults.
		if (string.IsNullOrEmpty(cultId))
		{
			var possibleCults = GetPossibleCults(activities, cell, egyptMap);
			var freeCults = possibleCults.Where(c => !_usedCults.Any(s => s == c.ID)).ToList();

			if (freeCults.Count == 0)
			{
				freeCults = GameContext.SocietyCults.Values.Where(c => !_usedCults.Any(s => s == c.ID)).ToList();
				if (freeCults.Count == 0)
					freeCults = GameContext.SocietyCults.Values.ToList();
			}

			cultId = freeCults[Random.Range(0, freeCults.Count)].ID;
		}
		string societyId = System.Guid.NewGuid().ToString();

		var model = new Society
		{
			Id = societyId,
			SocietyTemplateId = societyTemplateId,
			CultId = cultId,
			Activities = activities,
			ControlType = SocietyControlType.Independent,
			Population = population,
            PopulationLimit = population,
			Army = army,
			OriginalCellId = cell.ID,
			CityMap = !egyptMap,
			Relationships = new List<SocietyRelationship>
			{
				new SocietyRelationship
				{
					TargetSocietyId = "player",
					Value = Random.Range(1f, 10f)
				}
			}
		};
		var context = new SocietyContextDefault(model);
		GameContext.Societies.Add(societyId, context);
		// Only an unowned cell becomes the rebels' origin. Unlike CreateSociety, no create-society
		// task is added here.
		if (!cell.HasSociety)
		{
			cell.SetSocietyOriginSilently(true);
			cell.SocietyId = context.SocietyId;
		}
		return context;
	}

	/// <summary>
	/// Creates a cell-less society with population 2, a population limit equal to army, and player
	/// relationship 10. It goes into FakeSocieties, in both the game model list and the context
	/// dictionary, rather than into Societies.
	/// </summary>
	public SocietyContext GenerateFakeSociety(string societyTemplateId, string cultId, int army)
	{
		string societyId = System.Guid.NewGuid().ToString();

		var model = new Society
		{
			Id = societyId,
			SocietyTemplateId = societyTemplateId,
			CultId = cultId,
			ControlType = SocietyControlType.Independent,
			Population = 2,
			PopulationLimit = army,
			OriginalCellId = string.Empty,
			CityMap = false,
            Army = army,
			Relationships = new List<SocietyRelationship>
			{
				new SocietyRelationship
				{
					TargetSocietyId = "player",
					Value = 10
				}
			}
		};
        var context = new SocietyContextDefault(model);
		GameModelProvider.GetGameModel().FakeSocieties.Add(context.Society);
        GameContext.FakeSocieties.Add(societyId, context);
		return context;
	}

	/// <summary>
	/// Sets the cell's owner and creates the create-society task, with a source type chosen by
	/// control and, on the Egypt map, prices seeded from land bonuses. The callback captures the
	/// task's name so the created task can be looked up afterwards and registered as a dependency
	/// of the society.
	/// </summary>
	public void AddSocietyTask(CellContext cell, SocietyContext societyContext, bool egyptMap)
	{
		var createSociety = new CreateSocietyTaskTemplate(societyContext, cell);
		cell.SocietyId = societyContext.SocietyId;
		var taskName = string.Empty;
		TaskTemplate.CreateTaskFrom(createSociety, cell, task =>
		{
			task.SocietyId = societyContext.SocietyId;
			task.SourceTypeId = GetSourceTypeByControl(societyContext, cell);

			if (egyptMap)
				InitCellResources(cell, task);

			taskName = task.Name;
		});
		// City-map origins also get a land-of-ancestors task and one NPC.
		if (!egyptMap)
		{
			TaskTemplate.CreateTaskFrom<LandOfAncestorsTaskTemplate>(cell);
			cell.NpcAmount = 1;
		}

		var dependTaskCtx = cell.FindTask(taskName);
		societyContext.AddDependecy(dependTaskCtx);
	}

	/// <summary>
	/// Detaches the cell from any current society first, which removes that society entirely if
	/// this was its last cell or its city-map origin. A cell ID absent from the city map is treated
	/// as an Egypt-map cell.
	/// </summary>
	public void AddCellToSociety(CellContext cell, SocietyContext societyContext)
	{
		RemoveSociety(cell);

		var egyptMap = !GameContext.City.Cells.ContainsKey(cell.ID);
		AddCellToSociety(cell, societyContext, egyptMap);
	}

	/// <summary>
	/// Unlike AddSocietyTask, this neither marks an origin nor sets NpcAmount.
	/// </summary>
	public void AddCellToSociety(CellContext cell, SocietyContext societyContext, bool egyptMap)
	{
		cell.SocietyId = societyContext.SocietyId;

        var createSociety = new CreateSocietyTaskTemplate(societyContext, cell);
        var taskName = string.Empty;

		TaskTemplate.CreateTaskFrom(createSociety, cell, task =>
		{
			task.SocietyId = societyContext.SocietyId;
			task.SourceTypeId = GetSourceTypeByControl(societyContext, cell);

			if (egyptMap)
				InitCellResources(cell, task);

            taskName = task.Name;
		});

		// On an explored city cell, the first-contact event runs unless this society is already
		// listed in SocietyFirstContacted.
		if (cell.CityCell && cell.IsExplored && !GameContext.SocietyFirstContacted.Contains(societyContext.SocietyId))
			GameContext.RunEvent("SocietyFirstContactByPlayer", cell);

        var dependTaskCtx = cell.FindTask(taskName);
        societyContext.AddDependecy(dependTaskCtx);
	}


    /// <summary>
    /// Adds one price per resource in IconToResource: the land type's bonus amount where it has
    /// one, and 0 otherwise.
    /// </summary>
    private void InitCellResources(CellContext cell, CellTask task)
    {
        foreach(var resourceId in Consts.Resource.IconToResource.Values)
        {
            var cellResources = cell.CellLandType.Bonus.FirstOrDefault(b => b.ResourceId == resourceId);

            if (cellResources == null)
                task.Prices.Add(resourceId, 0);
            else
                task.Prices.Add(cellResources.ResourceId, cellResources.Amount);
        }
    }

	/// <summary>
	/// Control type takes priority over an existing trade task: Dependent gives tribute and
	/// Controlled gives dues, even when the cell trades.
	/// </summary>
	public static string GetSourceTypeByControl(SocietyContext society, CellContext cell)
	{
		if (society.ControlType == SocietyControlType.Dependent)
			return "tribute";
        else if (society.ControlType == SocietyControlType.Controlled)
			return "dues";
		else if (cell.HasTask(TradeSocietyTaskTemplate.TaskName))
			return "trading";
		return DefaultSourceTypeId;
	}

	/// <summary>
	/// Multiplier on what a society cell yields. It is 1 before turn 2 and for unowned cells or
	/// unknown societies. It is 0 for locked Egypt production, for ED03 after EgyptUnionTrialFailed
	/// has run, and for Independent societies that do not trade.
	/// </summary>
	public static float GetSocietyTaxesModifier(CellContext cell)
	{
		var gameContext = GameContext.Current;

		if (gameContext.Turn < 2)
			return 1;

		if (!cell.CityCell && gameContext.IsEgyptCellProductionLocked(cell.ID))
			return 0;

		if (string.IsNullOrEmpty(cell.SocietyId))
			return 1;

		if (!gameContext.Societies.ContainsKey(cell.SocietyId))
		{
			Debug.LogError("failed to find society with id: " + cell.SocietyId + " at cell " + cell.ID);
			return 1;
		}

		var tasks = cell.AssignedTasks;

		var blockadeMod = 1.0f;
		// The blockade scales yield by Debuff percent: a Debuff of 50 gives a factor of 0.5.
		if (tasks.Any(t => t.Name.Equals(BlockadeTaskTemplate.TaskName, System.StringComparison.OrdinalIgnoreCase)))
			blockadeMod = 0.01f * BlockadeTaskTemplate.Debuff;

		if (cell.ID.Equals("ED03", System.StringComparison.OrdinalIgnoreCase) &&
			gameContext.Events["EgyptUnionTrialFailed"].IsRun)
			return 0;

		var society = gameContext.Societies[cell.SocietyId];
		// The trade task is checked before control type, so it sets the rate even for a Dependent
		// or Controlled society. An attached wadi task multiplies the result by its expedition
		// buff.
		if (tasks.Any(t => t.Name.Equals(TradeSocietyTaskTemplate.TaskName, System.StringComparison.OrdinalIgnoreCase)))
		{
			var bonusMultBuff = 1.0f;
			var wadiTask = tasks.FirstOrDefault(t => t.Name.Equals(WadiTaskTemplate.TaskName, System.StringComparison.OrdinalIgnoreCase));
			if (wadiTask != null)
				bonusMultBuff = wadiTask.ExpeditionBonusBuff;
			return GetTradeIncomePercent(society) * blockadeMod * Global.TradeModifier * bonusMultBuff;
		}
        else if (society.ControlType == SocietyControlType.Dependent)
			return DependentSocietyDues * blockadeMod * Global.TaxesModifier;
        else if (society.ControlType == SocietyControlType.Controlled)
            return blockadeMod * Global.TaxesModifier;
		return 0;
	}

	/// <summary>
	/// For each improvement task on the cell: adds GetTotalPopulationLimit to the player's
	/// PopulationLimit when the improvement has a positive modifier, detaches every upkeep task
	/// (named id + _upkeep_ + resource) from its society, unlocks that upkeep's resource source,
	/// and switches the building back to the builds source.
	/// </summary>
	public static void ResetConsumptionForBuildings(CellContext cell)
	{
		var buildings = cell.AssignedTasks.Where(x => x.IsImprovement).ToArray();
		foreach (var building in buildings)
		{
			var improvement = GameContext.Current.Improvements[building.Name];
			if (improvement.PopulationLimitModifier > 0)
				GameContext.Current.PopulationLimit += GameContext.Current.GetTotalPopulationLimit(improvement);
			foreach (var rent in improvement.Rent)
			{
				var task = cell.GetTask(improvement.Id + "_upkeep_" + rent.ResourceId);
				task.SocietyId = null;
				var so = GameContext.Current.ResourcesContext[rent.ResourceId].GetSourceById(task.ModelID);
				so.Locked = false;
			}
			building.SwitchSourceId("builds");
		}
	}

    /// <summary>
    /// Base 0.6, multiplied by 1.75 off the city map, plus 0.06 if friendly, then times 1 +
    /// RaidsBuffFromTrial/100. On the Egypt map, friendly, with buff 10: (1.05+0.06)*1.1 = 1.221.
    /// </summary>
    public static float GetTradeIncomePercent(SocietyContext societyContext)
    {
		var tradeIncome = 0.6f;
        if (!societyContext.IsOnCityMap)
        {
            tradeIncome *= 1.75f;
        }

        if (societyContext.PlayerRelationship().RelationshipId.Equals("friendly", System.StringComparison.OrdinalIgnoreCase))
		{
            tradeIncome += 0.06f;
		}

        var raidsModifier = 1 + 0.01f * Global.GlobalsEvent.RaidsBuffFromTrial;

		return tradeIncome * raidsModifier;
    }

	/// <summary>
	/// Turns activities into tags: fishing gives water_reservoirs, plus farming and
	/// cattle_breeding. On the Egypt map, every cell adds highland, lower floodplain land adds
	/// loweregypt and Nubian cells add nubia. A city cell adds highland on h_highlands and
	/// loweregypt if any neighbour is h_floodplain.
	/// </summary>
	private List<SocietyCultContext> GetPossibleCults(List<string> activities, CellContext cell, bool egyptMap)
	{
		List<string> specialities = new List<string>();
		if (activities.Any(c => c == "fishing"))
			specialities.Add("water_reservoirs");
		if (activities.Any(c => c == "farming"))
			specialities.Add("farming");
		if (activities.Any(c => c == "cattle_breeding"))
			specialities.Add("cattle_breeding");
		
		if (egyptMap)
		{
			specialities.Add("highland");
			if (cell.CellLandType.ID == "land_floodplain_lower")
				specialities.Add("loweregypt");
			if (Global.IsNubiansCell(cell.ID))
				specialities.Add("nubia");
		}
		else
		{
			if (cell.CellLandscape.ID == "h_highlands")
				specialities.Add("highland");

			var cells = egyptMap ? GameContext.Egypt.Cells : GameContext.Current.City.Cells;
			var cityMapCells = GameContext.GetConnectedCells(cell.ID, 1).Select(x => cells[x.Key]).ToList();

			if (cityMapCells.Any(c => c.CellLandscape.ID == "h_floodplain"))
				specialities.Add("loweregypt");
		}

		// With no tags, only cults with an empty or null speciality qualify. Otherwise
		// GetCultsBySpeciality takes cults whose speciality is null or shares a tag. Unique cults
		// are excluded either way.
		if (specialities.Count == 0)
			return GameContext.SocietyCults.Values.Where(c => c.Speciality == null || c.Speciality.Length == 0).Where(x => UniqueCults.All(y => y != x.ID)).ToList();
		
		return GetCultsBySpeciality(specialities);
	}

	public static bool IsUniqueCult(string cultId)
	{
		return UniqueCults.Any(x => x == cultId);
	}

	/// <summary>
	/// Picks at random among non-unique cults not listed in except, without consulting or updating
	/// _usedCults.
	/// </summary>
	public SocietyCultContext GetRandomCult(string[] except)
	{
		return GameContext.SocietyCults.Values.Where(x => UniqueCults.All(y => y != x.ID))
			.Where(x => except.All(y => y != x.ID)).ToArray().RandomElement();
	}

    private List<SocietyCultContext> GetCultsBySpeciality(List<string> specialities)
    {
        var result = GameContext.SocietyCults.Values.Where(c => c.Speciality == null || c.Speciality.Any(s => specialities.Contains(s)))
			.Where(x => UniqueCults.All(y => y != x.ID)).ToList();
        return result;
    }

	/// <summary>
	/// Only tasks with these names have their OnSourceChanged abilities fired by NotifyTask.
	/// </summary>
	private static readonly string[] _tasksToNotifyOnSocietyChanged = new string[] {
		"task_trade_society_name",
		"task_join_society_name",
		"task_cell_under_society_attack_name",
		"task_patronize_society_name",
		"task_improve_society_relation_name",
		"task_annexation_society_name",
		"task_raid_society_name",
		"task_subjugation_society_name",
		"task_improve_region_population_name",
	};

	/// <summary>
	/// Ignores null or unlisted tasks; otherwise activates each triggered ability that can activate
	/// in the OnSourceChanged phase.
	/// </summary>
	public void NotifyTask(CellTaskContext ctc)
	{
		if (ctc == null || !_tasksToNotifyOnSocietyChanged.Contains(ctc.Name))
			return;
		var timingCheck = ctc.TriggeredAbilities.Where(x => x.CanActivate(TaskTimingPhase.OnSourceChanged));
		foreach (var timing in timingCheck)
		{
			timing.Activate();
		}
	}

	/// <summary>
	/// Tears a society down. Each owned cell gets its sources and building upkeep reset, its
	/// create-society task cancelled (and its land-of-ancestors task, on the origin), its active
	/// effect task notified, and its owner, NPCs and productivity cleared. Attacked cells are
	/// notified and emptied of NPCs. Empty or unknown IDs do nothing.
	/// </summary>
	public void RemoveSociety(string societyId)
	{
		if (string.IsNullOrEmpty(societyId) || !GameContext.Societies.ContainsKey(societyId))
			return;
		var societyContext = GameContext.Societies[societyId];
		// Checked while the society is still in Societies, because the leader is found by scanning
		// that dictionary.
		if (societyContext.EnemyUnion && societyId == GetEnemyUnionLeader().SocietyId)
			BreakEnemyUnion(BreakUnionReason.LeaderDestroyed);
		foreach (var cell in GameContext.FindCellsWithSociety(societyId))
		{
			ReturnCellSourceId(cell);
			ResetConsumptionForBuildings(cell);
			var ctc = cell.FindTask("task_create_society_name");
			if (ctc != null)
			{
				societyContext.RemoveDependecy(ctc);
				cell.CancelTask(ctc, true, true);
			}
			if (cell.IsSocietyOrigin)
			{
				cell.IsSocietyOrigin = false;
				var landOfAncenstorTask = cell.FindTask("task_land_of_ancestors_name");
				if (landOfAncenstorTask != null)
					cell.CancelTask(landOfAncenstorTask, true, true);
			}
			NotifyTask(cell.ActiveEffectTask);
			cell.SocietyId = null;
			cell.NpcAmount = 0;
			cell.UpdateProductivity();
		}
		var attackedCells = societyContext.AttackedCells;
		foreach (var cellId in attackedCells)
		{
			var attackCell = GameContext.GetCell(cellId);
			NotifyTask(attackCell.ActiveEffectTask);
			attackCell.NpcAmount = 0;
		}
		// The context is kept in RemovedSocieties, which FindSocietyAttackedCell and PlaceWorkers
		// still consult, and is only added on its first removal.
		if (!GameContext.RemovedSocieties.ContainsKey(societyId))
		{
			GameContext.RemovedSocieties.Add(societyId, societyContext);
			// In sandbox mode, when exactly three non-player city-map societies are among the
			// removed ones, the is_hierakonpolis_united flag is set and the society on ED03, if
			// any, becomes Controlled.
			if (Global.GameParamSelected("company_sandbox") && societyContext.IsOnCityMap)
			{
				if (GameContext.RemovedSocieties.Values.Count(s => s.IsOnCityMap && !s.PlayerSociety) == 3)
				{
					GameContext.Events["globals"].Set("is_hierakonpolis_united", true);
					var memphisCell = GameContext.Egypt.Cells["ED03"];
					if (memphisCell.HasSociety)
					{
						memphisCell.SocietyContext.ControlType = SocietyControlType.Controlled;
						memphisCell.SocietyContext.UpdateCellResources(memphisCell);
					}
				}
			}
		}
		if (GameContext.Societies.ContainsKey(societyId))
			GameContext.Societies.Remove(societyId);
	}

	/// <summary>
	/// Detaches one cell. Unowned or player-owned cells are left untouched, and a city-map origin
	/// or a society's last cell removes the whole society instead. Otherwise the cell is reset like
	/// in full removal, but without NotifyTask.
	/// </summary>
	public void RemoveSociety(CellContext cell)
	{
        if (!cell.HasSociety || cell.SocietyContext.PlayerSociety)
            return;

		if (cell.IsSocietyOrigin && cell.SocietyContext.IsOnCityMap)
		{
			RemoveSociety(cell.SocietyId);
			return;
		}
		if (cell.SocietyContext.GetSocietyCellsCount() == 1)
		{
			RemoveSociety(cell.SocietyId);
			return;
		}
		var createSocietyTask = cell.FindTask("task_create_society_name");
		if (createSocietyTask != null)
		{
			cell.SocietyContext.RemoveDependecy(createSocietyTask);
			cell.CancelTask(createSocietyTask, true, true);
		}
		cell.SocietyId = null;
		cell.IsSocietyOrigin = false;
		cell.NpcAmount = 0;
		ReturnCellSourceId(cell);
		ResetConsumptionForBuildings(cell);
	}


	/// <summary>
	/// Switches each resource of the cell to the default source; productivity is recomputed only if
	/// at least one switch reports a change.
	/// </summary>
	private void ReturnCellSourceId(CellContext cell)
	{
		bool changed = false;
		foreach (var pair in cell.CellResources)
		{
			if (pair.Value.SwitchSourceId(DefaultSourceTypeId))
				changed = true;
		}
		if (changed)
		{
		    cell.UpdateProductivity();
        }
	}

	/// <summary>
	/// Scans city cells for ownership, so the result does not depend on the society's own
	/// IsOnCityMap flag.
	/// </summary>
	public bool IsSocietyOnCityMap(string societyId)
	{
        return GameContext.City.Cells.Values.Any(x => x.SocietyId == societyId);
	}

	public bool MemphisNomControlledByPlayer()
	{
		var globalsEvent = (GameContext.Current.Events["globals"] as Events.Globals);
		// This flag is set by RemoveSociety in sandbox mode.
		return globalsEvent.is_hierakonpolis_united;
	}

    public bool IsEnemyUnionExist()
    {
        return GameContext.Societies.Values.Any(s => s.EnemyUnion);
    }

    public SocietyContext FindSocietyWeakerThanPlayer()
    {
        // Takes the first Independent society whose army is strictly below the player's;
        // dictionary order decides among several.
        return GameContext.Societies.Values.FirstOrDefault(s => s.ControlType == SocietyControlType.Independent && s.Army < GameContext.Army);
    }

    public bool IsEnemyUnionWeakerThanPlayer()
    {
        // Strict comparison: equal armies count as not weaker. With no union the total is 0.
        return GameContext.Army > GetTotalEnemyUnionArmy();
    }

	public int GetTotalEnemyUnionArmy()
	{
		return GameContext.Societies.Values.Where(s => s.EnemyUnion).Sum(s => s.Army);
	}

	public string GetTotalEnemyUnionArmyLocalizedString()
	{
		int army = GetTotalEnemyUnionArmy();
		return LocalizationManager.Get("enemy_union_army_text", army);
	}

	public List<SocietyContext> GetEnemyUnion()
    {
        return GameContext.Societies.Values.Where(s => s.EnemyUnion).ToList();
    }

	public SocietyContext GetEnemyUnionLeader()
	{
		// The member with the largest army, or null when no union exists; ties fall to enumeration
		// order.
		return GameContext.Societies.Values.Where(s => s.EnemyUnion).OrderByDescending(s => s.Army).FirstOrDefault();
	}

    /// <summary>
    /// Candidates must be able to join and have a player relationship level below 67. With
    /// randomFilter, each joins with a chance of about 80% if hostile and 50% otherwise; without
    /// it, all candidates join. Only newly marked societies are returned, and no union tasks are
    /// created here.
    /// </summary>
    public List<SocietyContext> AddSocietiesToUnion(bool randomFilter = true)
    {
        var societies = GameContext.Societies.Values.Where(s => s.CanBeAddedToUnion() && (s.PlayerRelationship().Level < 67)).ToList();
        var result = new List<SocietyContext>();
        foreach (var society in societies)
        {
            if (randomFilter)
            {
                var chanceToAdd = society.PlayerRelationship().RelationshipId == "hostile" ? 0.8f : 0.5f;
                if (Random.value > chanceToAdd)
                    continue;
            }
            society.EnemyUnion = true;
            result.Add(society);
        }
        return result;
    }

    public List<SocietyContext> GetSocietiesForUnion()
    {
		// Shuffles by ordering on fresh GUIDs; nothing is marked.
		return GameContext.Societies.Values.Where(s => s.CanBeAddedToUnion()).OrderBy(o => System.Guid.NewGuid()).ToList();
    }

    public void RemoveSocietyFromUnion(SocietyContext society)
    {
        if (!society.EnemyUnion)
            return;

        // Removing the leader breaks the whole union instead of removing one member.
        if (society.SocietyId == GetEnemyUnionLeader().SocietyId)
        {
            BreakEnemyUnion(BreakUnionReason.LeaderDestroyed);
            return;
        }

        society.EnemyUnion = false;

        var cells = society.GetSocietyCells();
        foreach(var cell in cells)
        {
            var cancelTask = cell.FindTask("task_enemy_union_name");
            if (cancelTask != null)
                cell.CancelTask(cancelTask, false, true);
        }
    }

    /// <summary>
    /// The leader is read before the flags are cleared, since afterwards no society would count as
    /// a member. Every member loses its flag and union tasks, then the reason and the leader's cult
    /// name are stored on EnemyUnionBroken before it runs.
    /// </summary>
    public void BreakEnemyUnion(BreakUnionReason reason)
    {
        var leader = GetEnemyUnionLeader();
        var union = GetEnemyUnion();
        foreach (var society in union)
        {
            society.EnemyUnion = false;

            var cells = society.GetSocietyCells();
            foreach (var cell in cells)
            {
                var cancelTask = cell.FindTask("task_enemy_union_name");
                if (cancelTask != null)
                    cell.CancelTask(cancelTask, false, true);
            }
        }
		var breakUnionEvent = GameContext.Events["EnemyUnionBroken"] as Events.EnemyUnionBroken;
		breakUnionEvent.Reason = reason;
		breakUnionEvent.LeaderCultName = leader.CultOnlyName;

        GameContext.RunEvent("EnemyUnionBroken", null);
    }

    /// <summary>
    /// Picks the text key for the reason, fills it with the leader-name sentence and shows a
    /// closable dialog. A reason not listed leaves the key empty.
    /// </summary>
    private void ShowEnemyUnionEndResult(BreakUnionReason reason, string leaderCultName)
    {
        var resultText = string.Empty;
        switch (reason)
        {
            case BreakUnionReason.BreakUnionTask:
                resultText = "event_break_enemy_union_broken_text";
                break;
            case BreakUnionReason.LeaderDestroyed:
                resultText = "event_break_enemy_union_leader_destroyed_text";
                break;
            case BreakUnionReason.LeaderBecomeFriendly:
                resultText = "event_break_enemy_union_leader_friendly_text";
                break;
        }
        var text = LocalizationManager.Get(resultText, LocalizationManager.Get("event_break_enemy_union_broken_result_text", leaderCultName));
        EventDialogController.CreateDialog(null, LocalizationManager.Get("event_break_enemy_union_header"), text, "happy-4", "top");

        EventDialogController.AddCloseButton(null);
        EventDialogController.DisplayCurrent(null, lockCloseButton: false);
    }

	/// <summary>
	/// Returns true if any attack task was cancelled. The loops never stop early, so every city
	/// cell and every Egypt cell the predicate does not skip is processed.
	/// </summary>
	public bool CancelAllPlayerAttacks(System.Func<string, bool> skipEgyptCell)
	{
		bool result = false;
		foreach (var cell in GameContext.City.Cells.Values)
		{
			if (CancellPlayerAttacks(cell))
				result = true;	
		}
		foreach (var cell in GameContext.Egypt.Cells.Values)
		{
			if (skipEgyptCell(cell.ID))
				continue;
			if (CancellPlayerAttacks(cell))
				result = true;
		}
		return result;
	}

    private bool CancellPlayerAttacks(CellContext cell)
    {
        bool result = false;
        foreach(var taskName in _playerAttackingTasks)
        {
            var task = cell.FindTask(taskName);
            if (task == null) 
                continue;
			cell.CancelTask(task, true, true);
            result = true;
        }
		return result;
    }

	public void UpdateAllSocietiesCells()
	{
		// Both maps are scanned, but only explored cells that have a society or are under attack
		// are notified.
		var cells = GameContext.Egypt.Cells.Values.Concat(GameContext.City.Cells.Values).Where(c => c.IsExplored && (c.HasSociety || c.IsCellAttacked())).ToArray();
		for (int i=0; i<cells.Length; i++)
		{
			cells[i].NotifySubscribers();
		}
	}

    /// <summary>
    /// Games with no trials never deny. Otherwise attacks are denied while the Egypt union trial
    /// applies, while CivilWarTrial runs, or on turns 184 through 189 inclusive.
    /// </summary>
    public bool SocietiesDeniedSimpleAttacks()
    {
        if (Global.GameParamSelected("company_no_trials"))
            return false;

        if (IsEgyptUnionRun())
            return true;
        if (GameContext.Events["CivilWarTrial"].IsRun || (GameContext.Turn >= 184 && GameContext.Turn <= 189))
            return true;

        return false;
    }
    
    /// <summary>
    /// True while the trial runs and false once it has ended. Before either, a UltimatumOfNarmer
    /// event that is running or has run makes this true unless the ultimatum was accepted.
    /// </summary>
    public bool IsEgyptUnionRun()
    {
		var egyptUnion = GameContext.Current.Events["EgyptUnionTrial"];
		if (egyptUnion.IsRun)
			return true;
		if (egyptUnion.IsEnd)
			return false;
		var ultimatum = GameContext.Current.GetEvent<Events.UltimatumOfNarmer>();
		if (ultimatum.IsRun || ultimatum.WasRun)
			return !ultimatum.UltimatumAccepted;
		return false;
    }

	/// <summary>
	/// Passed to EnemyUnionBroken; ShowEnemyUnionEndResult maps each reason to a text key.
	/// </summary>
	public enum BreakUnionReason
	{
		BreakUnionTask,
		LeaderDestroyed,
		LeaderBecomeFriendly,
	}
}
