/*
 * Wraps one Cell model as an observable context for the map and turn logic. Most properties write
 * straight through to the model and then call NotifySubscribers so views refresh. Tasks live in a
 * ContextList kept in step with cell.Tasks: TryAssignTask, AddTask and InsertTask add them, and
 * CancelTask removes them and undoes their rules and resource sources. Each turn, Turn advances
 * task progress and recomputes resource production through UpdateProductivity. AfterTurn then
 * cancels the tasks queued in _removingTasks and marks every task active. A static registry maps
 * each Cell to its live context until Flush clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Utils;
using UnityEngine;
using UnityEngine.Events;

public class CellContext : Context, ITarget
{
	/// <summary>
	/// Raised by InvokeKilled; when nobody has subscribed, InvokeKilled moves the map camera to
	/// this cell instead.
	/// </summary>
	[ReflectionCompare.DoNotCompare]
	public event Action<GameEvent> WorkerKilled;

	/// <summary>
	/// Keyed by resource id and built over cell.CellResources; the constructor creates one
	/// CellResourceContext per model entry and links each one to this cell as a dependency.
	/// </summary>
	public ContextDictionary<string, CellResourceContext, CellResource> CellResources;

	[ReflectionCompare.DoNotCompare]
	public event UnityAction OnExplored;
	/// <summary>
	/// Set to true by Explore only when OnExplored has subscribers, just before raising it; nothing
	/// in this class sets it back to false.
	/// </summary>
	public bool AnimateExploring = false;

	public CellContext(Cell cell)
	{
	    // _cell must be set first, because every later step and every property getter reads the
	    // model.
	    _cell = cell;
	    // The selector maps a wrapper back to its model entry, which lets the dictionary keep
	    // wrappers and the model list in step.
	    CellResources = new ContextDictionary<string, CellResourceContext, CellResource>(cell.CellResources, c => c.cellResource);
	    CellResources.Sync(c => c.ResourceId, c => {
	        var res = new CellResourceContext(c, this);
	        res.AddDependecy(this);
	        return res;
	    });

	    Position = new Vector3(_cell.X, _cell.Y);
		// Dictionary.Add throws on a duplicate key, so building a second context for the same Cell
		// before Flush fails here.
		_liveCells.Add(_cell, this);

		_assignedTasks = new ContextList<CellTaskContext, CellTask>(cell.Tasks, t => t.Task);
	    _assignedTasks.Sync(t => new CellTaskContext(t, this));

	    // Matched by model Guid; when no task matches (the setter stores Guid.Empty for "none"),
	    // this stays null and the ActiveEffectTask getter retries the lookup later.
	    _activeEffectTask = _assignedTasks.FirstOrDefault(t => t.ModelID() == _cell.ActiveEffectTaskId);

		_removingTasks = new List<CellTaskContext>();

		StrategicImprovements = new ContextList<StrategicImprovementContext, StrategicImprovement>(cell.StrategicImprovements, i => i.improvement);
		StrategicImprovements.Sync(m => new StrategicImprovementContext(this, m));

		StrategicImprovementUpgrades = new ContextList<StrategicImprovementUpgradeContext, StrategicImprovementUpgrade>(cell.StrategicImprovementUpgrades, i => i.Upgrade);
		StrategicImprovementUpgrades.Sync(m => new StrategicImprovementUpgradeContext(m, this));

		// Ordinal and case-sensitive, so an ID beginning with "M" counts as a city cell and one
		// beginning with "m" does not.
		CityCell = cell.ID.StartsWith("M", StringComparison.Ordinal);
    }
	
	[ReflectionCompare.DoNotCompare]
	public CellContext Cell => this;
	public string SocietyId
	{
		get => _cell.SocietyId;
		set
		{
			// The model is written first. Clearing it (null or empty) then cancels the
			// "task_create_society_name" task without removing workers, and CancelTask ignores a
			// null result when no such task is assigned.
			_cell.SocietyId = value;
			if (string.IsNullOrEmpty(value))
			{
				var extractResourcesTask = AssignedTasks
					.FirstOrDefault(x => x.Name == "task_create_society_name");
				CancelTask(extractResourcesTask, false);
			}

			NotifySubscribers();
		}
	}

	public SocietyContext SocietyContext
	{
		// Active societies are searched before removed ones, so a cell still resolves a society
		// that has already been removed. Both failure paths log an error and return null, so
		// callers check HasSociety first.
		get
		{
			if (!HasSociety)
			{
				Debug.LogError("No society at cell: " + ID);
				return null;
			}

			if (GameContext.Current.Societies.ContainsKey(_cell.SocietyId))
			{
				return GameContext.Current.Societies[_cell.SocietyId];
			}

			if (GameContext.Current.RemovedSocieties.ContainsKey(_cell.SocietyId))
			{
				return GameContext.Current.RemovedSocieties[_cell.SocietyId];
			}

			Debug.LogError("Failed to find society: " + _cell.SocietyId);
			return null;
		}
	}
	public bool HasSociety
	{
		get
		{
			// True only when the id is non-empty and found in either Societies or
			// RemovedSocieties; an id found in neither logs an error and counts as no society.
			if (string.IsNullOrEmpty(SocietyId))
			{
				return false;
			}

			if (!GameContext.Current.Societies.ContainsKey(_cell.SocietyId) &&
			    !GameContext.Current.RemovedSocieties.ContainsKey(_cell.SocietyId))
			{
				Debug.LogError("SocietyId not null, but GameContext.Societies has no key for it: " + SocietyId);
				return false;
			}

			return true;
		}
	}
    
	public void InvokeKilled(GameEvent source = null)
	{
		if (WorkerKilled != null)
		{
			WorkerKilled(source);
		}
		else
		{
			MapDragController.Instance.LookTo(null, this, 1);
		}
	}

    public static void Flush()
	{
		// After this, ContextForCell throws KeyNotFoundException for every cell until new contexts
		// are constructed.
		_liveCells.Clear();
	}

	public static CellContext ContextForCell(Cell c)
	{
		// The indexer throws KeyNotFoundException for a Cell that has no registered context; the
		// key is the Cell object itself.
		return _liveCells[c];
	}

	public override Guid ModelID()
	{
		// Returns the same Guid as the ModelId property.
		return _cell.ModelID;
	}
    
	public string ID => _cell.ID;
	public Guid ModelId => _cell.ModelID;
    public string Direction => _cell.Direction;
	[ReflectionCompare.DoNotCompare]
	private Vector2[] m_borders;
	public Vector2[] Borders
	{
		get
		{
			// Built once from _cell.Borders and cached; later changes to the model's border list
			// are not reflected here.
			if (m_borders == null)
			{
				var borders = new List<Vector2>();
				foreach (var point in _cell.Borders)
				{
					borders.Add(point.Vector2());   
				}
				m_borders = borders.ToArray();
			}
			return m_borders;
		}
	}

	public bool IsExplored
	{
		get => _cell.IsExplored;
		set
		{
			// The first-contact event runs before the flag is stored, and only when the value is
			// true on a city cell whose society is not in SocietyFirstContacted. This setter does
			// not add to that set, so setting true again fires the event again until other code
			// records the contact.
			if (value && HasSociety && CityCell && !GameContext.Current.SocietyFirstContacted.Contains(SocietyId))
			{
				GameContext.Current.RunEvent("SocietyFirstContactByPlayer", this);
			}
			_cell.IsExplored = value;
			NotifySubscribers();
		}
	}

	public void Explore()
	{
	    // Order matters: IsExplored must be true before UpdateProductivity runs, because a
	    // resource produces only when the cell is explored.
	    IsExplored = true;
	    if (OnExplored != null)
	    {
	        AnimateExploring = true;
            OnExplored();
	    }
	    IsVisible = true;

		var exploreTask = AssignedTasks
			.FirstOrDefault(x => x.Name == "task_explore");

		if (exploreTask != null)
		{
			// The explore task has done its job, so it is cancelled immediately and its workers
			// are removed.
			CancelTask(exploreTask, true);
		}

		UpdateProductivity();
		NotifySubscribers();
	}

	public bool IsVisible
	{
		get => _cell.IsVisible;
		set
		{
			_cell.IsVisible = value;
			NotifySubscribers();
		}
	}

	public int FlatPlaceModifier
	{
		get { return _cell.FlatPlaceModifier; }
		set
		{
			_cell.FlatPlaceModifier = value;
			NotifySubscribers();
		}
	}

	public int WorkersCount
    {
        get => _cell.WorkersCount;
        private set
        {
			// Clamped to the range 0 to Capacity. A rise is rejected silently if the new total of
			// busy workers would exceed the population. Example: BusyWorkers 8, Population 10,
			// current count 1, requested 4 gives 8 + 4 - 1 = 11 > 10, so nothing changes.
			// Decreases always apply, which is why AddWorker and RemoveWorker compare the count
			// before and after.
			value = Mathf.Clamp(value, 0, Capacity);

	        if (_cell.WorkersCount < value)
	        {
		        if (GameController.CurrentGameContext().BusyWorkers + value - _cell.WorkersCount > GameContext.Current.Population)
		        {
			        return;
		        }
	        }

            _cell.WorkersCount = value;
            UpdateProductivity();
            NotifySubscribers();
        }
    }

    public int MummiesCount
    {
        // The getter scales the stored count by LibyanArmyModifier and rounds, while the setter
        // stores the raw value floored at 0, so a value read back can differ from the one written.
        // Example: stored 5 with a modifier of 1.5 gives 7.5, which Mathf.RoundToInt turns into 8.
        get => Mathf.RoundToInt(_cell.MummiesCount * Global.GlobalsEvent.LibyanArmyModifier);
        set
        {
            _cell.MummiesCount = Mathf.Max(value, 0);
            NotifySubscribers();
        }
    }

    public int NpcAmount
	{
		get => _cell.NpcAmount;
		set
		{
			// Negative amounts are stored as 0.
			if (value < 0)
			{
				value = 0;
			}
			_cell.NpcAmount = value;
			NotifySubscribers();
		}
	}

	public bool IsSocietyOrigin
	{
		get => _cell.SocietyOrigin;
		set
		{
			_cell.SocietyOrigin = value;
			NotifySubscribers();
		}
	}

	public void SetSocietyOriginSilently(bool origin)
	{
		// Same write as IsSocietyOrigin but without NotifySubscribers, so views are not refreshed.
		_cell.SocietyOrigin = origin;
	}
	public int Capacity
    {
        get
        {
            // Follows the first worker-required task when there is one, otherwise the model's base
            // value. Adding or cancelling tasks can therefore lower it, and CancelTask and
            // CheckWorkersCount then remove the extra workers.
            if (ActiveTask != null)
            {
                return ActiveTask.Capacity;
            }
            return BaseCapacity;
        }
    }
    
    public int BaseCapacity
    {
        get => _cell.BaseCapacity;
        set
        {
            _cell.BaseCapacity = value;
            NotifySubscribers();
        }
    }

    public int ThreatLevel
    {
        get => _cell.ThreatLevel;
        set
        {
            _cell.ThreatLevel = value;
            NotifySubscribers();
        }
    }

    public int Population
    {
        get => _cell.Population;
        set
        {
            _cell.Population = value;
            NotifySubscribers();
        }
    }

    public float PopulationModifier
    {
        get => _cell.PopulationModifier;
        // Private; it changes only through AddPopulationModifier and RemovePopulationModifier.
        private set
        {
            _cell.PopulationModifier = value;
            NotifySubscribers();
        }
    }

    /// <summary>
    /// Counts model tasks, not wrappers.
    /// </summary>
    public int TasksCount => _cell.Tasks.Count;

	/// <summary>
	/// The CellLandType getter throws when the id is not in CellLandTypes, so check this first.
	/// </summary>
	public bool LandGenerated => GameContext.Current.CellLandTypes.ContainsKey(_cell.LandTypeId);

	public CellLandType CellLandType
	{
		get => GameContext.Current.CellLandTypes[_cell.LandTypeId];
		set
		{
			_cell.LandTypeId = value.ID;
			NotifySubscribers();
		}
	}

	public string GetCellLandSound()
	{
		CellLandType cellType;
		if (GameContext.Current.CellLandTypes.TryGetValue(_cell.LandTypeId, out cellType))
		{
			return cellType.Sound;
		}

		// Fallback sound used when the land type id is unknown.
		return "district_wind";
	}

    public Vector3 Position { get; private set; }
    
    public CellLandscape CellLandscape
	{
		get => GameContext.Current.CellLandscapes[_cell.LandscapeId];
		set
		{
			_cell.LandscapeId = value.ID;
			NotifySubscribers();
		}
	}

	public string TooltipText
    {
        get => _cell.TooltipText;
        set
        {
            _cell.TooltipText = value;
            NotifySubscribers();
        }
    }

	public bool IsTooltipLocked
	{
		get => _cell.IsTooltipLocked;
		set
		{
			_cell.IsTooltipLocked = value;
			NotifySubscribers();
		}
	}

	public CellTaskContext ActiveTask
    {
        get
        {
            if (TasksCount == 0)
            {
                return null;
            }
            
            // Takes the first worker-required task in model order, then finds its wrapper by
            // reference; returns null if no wrapper wraps that model task.
            var workerTask = _cell.Tasks.FirstOrDefault(x => x.WorkerRequired);
            if (workerTask == null)
            {
                return null;
            }
            return _assignedTasks.FirstOrDefault(x => x.Task == workerTask);
        }
    }
    
    CellTaskContext _activeEffectTask;
    public CellTaskContext ActiveEffectTask
	{
		// The cached field is rebuilt from ActiveEffectTaskId whenever it is null, for example
		// after RemoveTask clears it.
		get => _activeEffectTask ?? (_activeEffectTask = _assignedTasks.FirstOrDefault(t => t.ModelID() == _cell.ActiveEffectTaskId));
		set
		{
			// The old effect task is cancelled immediately, keeping its workers, only when it is
			// being replaced by a task with a different name or by null and it is still assigned
			// by name. Assigning the same task again cancels nothing.
			if (_activeEffectTask != null && (value == null || _activeEffectTask.Name != value.Name) && HasTask(_activeEffectTask.Name))
			{
				CancelTask(_activeEffectTask, false);
			}
			// Guid.Empty stands for "no effect task" and is what the getter and constructor fail
			// to match.
			_cell.ActiveEffectTaskId = value != null ? value.ModelID() : Guid.Empty;
			_activeEffectTask = value;
		}
	}

	private readonly ContextList<CellTaskContext, CellTask> _assignedTasks;
	/// <summary>
	/// Returns a snapshot list, so callers may cancel tasks while iterating it. AddWorker and
	/// RemoveWorker depend on this, because TryToFinishTask and CancelTask change _assignedTasks.
	/// </summary>
	public IEnumerable<CellTaskContext> AssignedTasks => _assignedTasks.ToList();

	public IList<CellTaskContext> ModifierModifiersTasks => _assignedTasks.Where(t => t.ModifierModifiers != null).ToList();

	public ActivatedAbility[] ActivatedAbilities => _assignedTasks.SelectMany(x => x.ActivatedAbilities).ToArray();

    public bool AnyAnimalTaskAssigned()
	{
		// Exact, case-sensitive name matches against these eight task names only.
		return _assignedTasks.Any(task =>
				task.Name == "task_antelope_name" ||
				task.Name == "task_birds_name" ||
				task.Name == "task_crocodile_name" ||
				task.Name == "task_fish_name" ||
				task.Name == "task_hippo_name" ||
				task.Name == "task_hyenas_name" ||
				task.Name == "task_lion_name" ||
				task.Name == "task_urus_name"
			);
	}

    public bool TryAssignTask(CellTask task, bool onTop)
    {
        // A task is rejected when the same instance or any task with the same name (ordinal) is
        // already assigned.
        if (_assignedTasks.Any(x => x.Name.Equals(task.Name, StringComparison.Ordinal) || x.Task == task))
        {
            return false;
        }

        var map = GameContext.Current.GetMapForCell(ID);

        // The previous highest-level improvement's map object is hidden before the new
        // improvement's rules run. The key is the lowercase cell id plus "_obj_" plus the
        // MapObjectId. An empty MapObjectId is not logged as an error.
        if (task.IsImprovement)
		{
			var lastImprovement = GetLastImprovement();
			if (lastImprovement != null)
			{
				var mapObjId = ID.ToLowerInvariant() + "_obj_" + lastImprovement.MapObjectId;
				if (map.MapObjects.ContainsKey(mapObjId))
				{
					map.MapObjects[mapObjId].HideImmediately();
				}
				else
				{
					if (!string.IsNullOrEmpty(lastImprovement.MapObjectId))
					{
						Debug.LogError("Map object not found: " + mapObjId+" for "+task.Name);
					}
				}
			}
		}
		

        // Rules are initialized, checked and applied one at a time in list order, so a later
        // rule's CanAssign sees what earlier Assign calls did. The first refusal ends the method
        // with false.
        foreach (var rule in task.AssignRules)
        {
            rule.Initialize(task, this);
            if (!rule.CanAssign())
            {
                return false;
            }
            rule.Assign();
        }

		// The top check rejected existing wrappers before the rules ran, so a wrapper is found
		// here only if something during rule assignment created it.
		var taskContext = _assignedTasks.FirstOrDefault(c => c.Task == task);
        if (taskContext == null)
        {
            taskContext = new CellTaskContext(task,this);
            if (onTop)
            {
                _assignedTasks.Insert(0, taskContext);
            }
            else
            {
                _assignedTasks.Add(taskContext);
            }
        }
		else
		{
			if (onTop)
			{
				_assignedTasks.Insert(0, taskContext);
			}
		}

	    // AfterAssign runs only once the wrapper is in the list, so rules can see it as assigned.
	    foreach (var taskAssignRule in task.AssignRules)
	    {
	        taskAssignRule.AfterAssign(taskContext);
	    }
		
		// An improvement assigned while a wonder task exists skips both the queued terrain effect
		// and showing its map object.
		var wonderTask = task.IsImprovement && GetWonderTask() != null;
		if (MapViewController.GetCurrent().Initialized && !wonderTask)
		{
			EffectQueue.Add(() => ShowTerrain(taskContext));
		}

		if (!string.IsNullOrEmpty(task.MapObjectId) && !wonderTask)
		{
			// Example key: cell "ED03" with MapObjectId "hut" gives "ed03_obj_hut".
			var newMapObjectId = ID.ToLowerInvariant() + "_obj_" + task.MapObjectId;
			if (map.MapObjects.ContainsKey(newMapObjectId))
			{
				if (!HasSociety)
				{
					// The upgrade click sound is set only for cells without a society; the same
					// applies to "garden" below.
					MapViewController.SoundToPlay = "order_upgrade_click";
				}
				map.MapObjects[newMapObjectId].ShowImmediately(null, false, false, false);
			}
			else
			{
				Debug.LogError("Map object not found: " + newMapObjectId);
			}
		}

		if (task.Name.Equals("garden", StringComparison.Ordinal) && !HasSociety)
		{
			MapViewController.SoundToPlay = "order_upgrade_click";
		}

		// Every assigned task, not only the new one, gets its OnSourceChanged abilities activated.
		// The indexed loop re-reads Count on each pass.
		for (int i = 0; i < _assignedTasks.Count; i++)
		{
			foreach (var taskAbility in _assignedTasks[i].TriggeredAbilities.Where(x => x.CanActivate(TaskTimingPhase.OnSourceChanged)))
			{
				taskAbility.Activate();
			}
		}


		NotifySubscribers();
	    return true;
    }

    /// <summary>
    /// Re-applies a wrapper that is already assigned, for example after loading. Unlike
    /// TryAssignTask, a rule that fails CanAssign is skipped instead of aborting, and every rule
    /// then gets Restore.
    /// </summary>
    public void AssignAfterRestore(CellTaskContext task)
	{
        var map = GameContext.Current.GetMapForCell(ID);

		if (task.IsImprovement)
		{
			var lastImprovement = GetLastImprovement();
			if (lastImprovement != null)
			{
				var oldMapObjId = ID.ToLowerInvariant() + "_obj_" + lastImprovement.MapObjectId;
				var newMapObjId = ID.ToLowerInvariant() + "_obj_" + task.MapObjectId;
				// In micromanagement construction mode the ids are swapped, so the restored task's
				// object is hidden and the last improvement's object is the one shown.
				var isMicromanagement = Global.GameParamSelected("micromanagement_construction");
				if (isMicromanagement)
				{
					oldMapObjId = ID.ToLowerInvariant() + "_obj_" + task.MapObjectId;
					newMapObjId = ID.ToLowerInvariant() + "_obj_" + lastImprovement.MapObjectId;
				}
				
				// When both ids match, nothing is hidden, so the object the restore is about to
				// show stays up.
				if (oldMapObjId != newMapObjId)
				{
					if (map.MapObjects.ContainsKey(oldMapObjId))
					{
						map.MapObjects[oldMapObjId].HideImmediately();
					}
					else
					{
						if (!isMicromanagement && !string.IsNullOrEmpty(lastImprovement.MapObjectId))
						{
							Debug.LogError("Map object not found: " + oldMapObjId + " for " + task.Name);
						}
					}
				}
			}
		}

		foreach (var rule in task.Task.AssignRules)
		{
			rule.Initialize(task.Task, this);
			if (!rule.CanAssign())
			{
				continue;
			}
			rule.Assign();
		}
		
		foreach (var rule in task.Task.AssignRules)
		{
			rule.Restore(task);
		}

		if (MapViewController.GetCurrent().Initialized)
		{
			EffectQueue.Add(() => ShowTerrain(task));
		}

		if (!string.IsNullOrEmpty(task.MapObjectId))
		{
			var newMapObjectId = ID.ToLowerInvariant() + "_obj_" + task.MapObjectId;
			// Only an object that is already visible is shown again, this time with the second
			// flag set to true.
			if (map.MapObjects.ContainsKey(newMapObjectId) && map.MapObjects[newMapObjectId].IsVisible)
			{
			    map.MapObjects[newMapObjectId].ShowImmediately(null, true, false, false);
			}
		}

		for (int i = 0; i < _assignedTasks.Count; i++)
		{
			foreach (var taskAbility in _assignedTasks[i].TriggeredAbilities.Where(x => x.CanActivate(TaskTimingPhase.OnSourceChanged)))
			{
				taskAbility.Activate();
			}
		}
	
		// Unlike TryAssignTask, this ends with a productivity recompute and not with a plain
		// notify.
		UpdateProductivity();
	}

	private IEnumerator ShowTerrain(CellTaskContext context)
	{
		// Run later through EffectQueue: smoke appears for improvements, then the task updates its
		// map state, and the enumerator finishes after one yield.
		if (context.Task.IsImprovement)
		{
			var mapController = MapViewController.GetCurrent();
			mapController.ShowBuildingSmoke(this);
		}
		context.UpdateMapState();
		yield return null;

	}

	public void HideMapObject(string mapObjectId, string separator = "_obj_")
	{
		var map = GameContext.Current.GetMapForCell(ID);
		// An empty id does nothing. The separator lets callers build keys other than "_obj_".
		if (!string.IsNullOrEmpty(mapObjectId))
		{
			var mapObjId = ID.ToLowerInvariant() + separator + mapObjectId;
			if (map.MapObjects.ContainsKey(mapObjId))
			{
				map.MapObjects[mapObjId].HideImmediately();
			}
			else
			{
				Debug.LogError("Map object not found: " + mapObjId);
			}
		}
	}

	public string TerrainId
	{
		get => _cell.TerrainId;
		set {
			_cell.TerrainId = value;
			NotifySubscribers();
		}
	}
	
	public bool TerrainNotInSync
	{
		get => _cell.TerrainNotInSync;
		// Written without NotifySubscribers.
		set => _cell.TerrainNotInSync = value;
	}

    public bool CanPlaceWorker
	{
		get
		{
			// A hidden cell never accepts workers. A visible one accepts them when it has any task
			// or any resource with nonzero productivity, negative values included.
			if (!IsVisible)
			{
				return false;
			}

			if (AssignedTasks.Any())
			{
				return true;
			}

			return CellResources.Values.Any(v => v.Productivity != 0);
		}
	}

	public float ProductivityModifier => _cell.ProductivityModifier;

	public void AddProductivityModifier(float value)
	{
		// The value is a percentage added to the stored modifier: 10 adds 0.1. GetImprovementBonus
		// multiplies by the result.
		_cell.ProductivityModifier += 0.01f * value;
		UpdateProductivity();
		NotifySubscribers();

	}

	public bool CityCell{ get; private set; }

	public bool RemoveWorker()
	{
		var wasRemoved = false;
		var oldCount = WorkersCount;
		// The setter clamps at 0, so removing from an empty cell leaves the count unchanged and
		// returns false.
		WorkersCount--;
		if (oldCount > WorkersCount)
		{
			wasRemoved = true;
		}
		// Once the cell is empty, each task flagged CancelableWhenEmpty is cancelled immediately;
		// its own worker-removal loop has nothing left to remove.
		if (WorkersCount == 0)
		{			
			if (AssignedTasks.Any(task => task.CancelableWhenEmpty))
			{
				var tasksWithCancelableFlag = AssignedTasks.Where(task => task.CancelableWhenEmpty).ToList();
				for (int i = 0; i < tasksWithCancelableFlag.Count; i++)
				{
					CancelTask(tasksWithCancelableFlag[i]);
				}
			}
		}
		

		// An empty cell cannot stay selected.
		if (WorkersCount == 0 && GameContext.Current.SelectedCell == this)
		{
			GameContext.Current.SelectedCell = null;
		}

		return wasRemoved;
	}

	public bool AddWorker()
	{
		var wasAdded = false;
        var oldCount = WorkersCount;
        // The setter may refuse the rise because of capacity or total population, so success is
        // detected by comparing counts.
        WorkersCount++;
		if (oldCount < WorkersCount)
		{
			wasAdded = true;
        }
        // Every assigned task is checked for completion or deadline even when no worker was added;
        // the snapshot allows tasks to be cancelled during the loop.
        foreach (var task in AssignedTasks)
        {
            TryToFinishTask(task);
        }

		// Only a successful add selects the cell.
		if (wasAdded)
		{
			GameContext.Current.SelectedCell = this;
		}

		return wasAdded;
	}

    public void UpdateProductivity()
    {
        var assignedTasks = AssignedTasks;
        var societyModifier = SocietyController.GetSocietyTaxesModifier(this);
        // Built once and passed to every task, so all tasks in this pass see the same modifier
        // list and society tax modifier.
        var modifierModifiers = AssignedTasks.Where(t => t.ModifierModifiers != null).ToList();
        foreach (var task in assignedTasks) {
	        UpdateTaskProductivity(task, societyModifier, modifierModifiers);
        }

        var hasProductivity = false;
		// Evaluated before the loop; SocietyContext is read only when HasSociety is true, which
		// avoids its error path.
		bool isIndependentSociety = HasSociety && SocietyContext.ControlType == SocietyControlType.Independent;
		var workerCountForSociety = GetWorkerCountForSociety();
        foreach (var cell in CellResources.Values)
        {
	        // Any unlocked resource with positive productivity keeps the cell's workers from being
	        // cleared below.
	        if (cell.Resource.IsUnlocked && cell.Productivity > 0)
	        {
		        hasProductivity = true;
	        }

	        // A resource produces only when it is unlocked, active and the cell is explored;
	        // otherwise production is set to 0.
	        bool active = cell.Resource.IsUnlocked && cell.Active && IsExplored;
	        cell.Source.Production = active ? cell.Productivity * workerCountForSociety : 0;
	        
	        // For a producing resource, additive entries from the tasks' "cells" modifier
	        // modifiers are summed and their multipliers multiplied. Example: Productivity 2,
	        // worker count 3, society modifier 1 and no entries gives 2 * 3 = 6 first, then (6 +
	        // 0) * 1 * 3 * 1 = 18.
	        if (cell.Productivity >= 0 && active)
			{
				var productivityModifiersFromPrev = assignedTasks.Select(t => t.GetModifierModifiers(cell.Resource.ID, "cells"))
					.Where(mm => mm != null).ToList();
				float productivityModifierFromPrevEffect = 0;
				float productivityModifierFromPrevEffectMm = 1;
				foreach (var mm in productivityModifiersFromPrev)
                {
					productivityModifierFromPrevEffect += mm.AddModifier;
					productivityModifierFromPrevEffectMm *= mm.TotalMultiplyModifier;
                }

                cell.Source.Production = (cell.Source.Production + productivityModifierFromPrevEffect) * productivityModifierFromPrevEffectMm * workerCountForSociety * societyModifier;
            }
	        else if (isIndependentSociety)
	        {
				//raid spoil resources
		        if (cell.ResourceId != "luxury" || (!HasTask(ImproveRelationWithSocietyTaskTemplate.TaskName) && !HasTask(JoinSocietyTaskTemplate.TaskName)))
		        {
			        cell.Source.Production *= societyModifier;
		        }
	        }
        
	        cell.Resource.NotifySubscribers();
        }

        // Any cell other than "ED03" that has no productive resource, no task and no society loses
        // all of its workers.
        if (Cell.ID != "ED03" && !hasProductivity && !AssignedTasks.Any() && !HasSociety)
        {
	        while (WorkersCount > 0)
	        {
		        RemoveWorker();
	        }
        }

        NotifySubscribers();
    }

    public void Turn()
    {
        // Task progress always advances, but production is recomputed only when the cell is
        // explored and has at least one producing worker.
        ProcessAssignedTasks();
        var numProducingWorkers = GetWorkerCountForSociety();
		if (numProducingWorkers == 0 || !IsExplored)
	        {
		        return;
	        }
	        
        UpdateProductivity();
    }

	/// <summary>
	/// Holds tasks queued for cancellation. CancelTask adds to it when called with immediately
	/// false, and AfterTurn adds to it as well; AfterTurn then empties it.
	/// </summary>
	private readonly List<CellTaskContext> _removingTasks = new List<CellTaskContext>();

	public void AfterTurn()
	{
		// While an improvement or wonder is being built, each CancelableByImprovement task has its
		// progress set to -1 and is queued once.
		if (ImprovementInProgress())
		{
			var cancelableByImprovementTasks =
				_assignedTasks.Where(t => t.CancelableByImprovement).ToList();
			foreach (var cellTaskContext in cancelableByImprovementTasks)
			{
				if (!_removingTasks.Contains(cellTaskContext))
				{
					cellTaskContext.Progress = -1;
					_removingTasks.Add(cellTaskContext);
				}
			}
		}
		// Queued tasks are cancelled immediately and keep their workers.
		foreach (var removingTask in _removingTasks)
		{
			CancelTask(removingTask, false, true);
		}
		_removingTasks.Clear();

		// Marking every task active means a task added this turn starts progressing next turn,
		// because ProcessAssignedTasks skips inactive tasks once.
		foreach (var cellTaskContext in _assignedTasks)
		{
			cellTaskContext.Active = true;
		}

	    
	}

	public bool CanProcessTask
	{
		get
		{
			// As written, this is true whenever the model has any task and false when it has none.
			if (TasksCount > 0)
			{
				return ActiveTask == null ||
				       WorkersCount > 0 ||
				       (ActiveTask != null && WorkersCount == 0);
			}

			return false;
		}
	}
    
    private void ProcessAssignedTasks()
    {
        var assignedTasks = AssignedTasks;
        // Works on a snapshot. A task's first pass only marks it active and gains no progress.
        foreach (var task in assignedTasks)
        {
	        //new task
	        if (!task.Active)
	        {
		        task.Active = true;
		        continue;
	        }
	        
            var taskProgresDelta = UpdateTaskProductivity(task);
            // Any locked source, which UpdateTaskProductivity spreads to all of the task's
            // sources, runs the task's not-enough-resources event.
            if (task.Sources.Any(s => s.Value.Locked))
            {
                GameContext.Current.RunEvent(task.NotEnoughResourcesEventId, this);
            }

            var abilities = task.TriggeredAbilities.Where(x => x.CanActivate(TaskTimingPhase.OnTurn));
            foreach (var ability in abilities)
            {
                ability.Activate();
            }

			// The int cast drops any fraction of DurationModifier. If it holds 1.5 and the delta
			// is 2, progress rises by 2; if it holds 0.5, progress does not rise.
			task.Progress += taskProgresDelta * (int)task.DurationModifier;
        }
        NotifySubscribers();
    }

    private int UpdateTaskProductivity(CellTaskContext task, float societyModifier, List<CellTaskContext> modifierModifiers)
    {
        // Progress per turn is 0 while any source is locked (all of them are locked then),
        // otherwise the worker count for worker-required tasks and 1 for the rest.
        var workerCountForSociety = GetWorkerCountForSociety();
        task.UpdateProductivity(workerCountForSociety, societyModifier, modifierModifiers);
        if (task.Sources.Values.Any(sc => sc.Locked))
        {
            foreach (var taskSource in task.Sources.Values)
            {
                taskSource.Locked = true;
            }
            return 0;
        }
		return task.WorkerRequired ? WorkersCount : 1;
    }

	private int UpdateTaskProductivity(CellTaskContext task)
	{
		// Recomputes the tax modifier and modifier list on every call, unlike the three-argument
		// overload used by UpdateProductivity.
		var societyModifier = SocietyController.GetSocietyTaxesModifier(this);
		var modifierModifiers = _assignedTasks.Where(t => t.ModifierModifiers != null).ToList();
        return UpdateTaskProductivity(task, societyModifier, modifierModifiers);
	}

	private int GetWorkerCountForSociety()
	{
		// A city cell whose society is not independent counts as exactly 1 producing worker
		// whatever its worker count; every other cell uses WorkersCount.
		var workerCountForSociety =
			CityCell && HasSociety &&
					SocietyContext.ControlType != SocietyControlType.Independent
				? 1
				: WorkersCount;
		return workerCountForSociety;
	}


	public bool ActivateTask(CellTask task)
	{
		// Matches by task instance, not by name; returns false when the task is not assigned.
		var taskForActivation =
			AssignedTasks.FirstOrDefault(x => x.Task == task);
		if (taskForActivation != null)
		{
			taskForActivation.Activated = true;
			return true;
		}
		return false;
	}

	public void TryToFinishTask(CellTaskContext task)
	{
		if (task == null)
		{
			return;
		}

		// Endless tasks never finish or fail here.
		if (task.Endless)
		{
			return;
		}

		NotifySubscribers();

		// Completion is checked before the deadline, so a task that completes on its deadline turn
		// succeeds. A DeadlineTurn of 0 means no deadline; a DeadlineTurn of 5 fails from turn 5
		// on.
		if (task.Progress >= task.Complexity)
		{
			FinishTask(task);
		}
		else if (task.DeadlineTurn > 0 && task.DeadlineTurn <= GameContext.Current.Turn)
		{
			FailTask(task);
		}
	}

	private void FinishTask(CellTaskContext task)
	{
		// OnCompleted abilities and the final event come first. The cancel is then deferred to
		// AfterTurn and keeps workers, and while Progress is still at least Complexity it skips
		// the cancel event and CancelRules.
		var abilities = task.TriggeredAbilities.Where(x => x.CanActivate(TaskTimingPhase.OnCompleted));
		foreach (var ability in abilities)
		{
			ability.Activate();
		}

		if (!string.IsNullOrEmpty(task.FinalEventId))
		{
			GameEventController.Instance.AddEventToQueue(task.FinalEventId, this);
		}
		CancelTask(task, false, false);
	}

	private void FailTask(CellTaskContext task)
	{
		// The fail event is queued, and the task is then cancelled immediately with its workers
		// removed. Progress is below Complexity here, so the cancel event and CancelRules also
		// run.
		if (!string.IsNullOrEmpty(task.FailEventId))
		{
			GameEventController.Instance.AddEventToQueue(task.FailEventId, this);
		}
		CancelTask(task);
	}

	public void AddTask(CellTask task)
	{
		// Same duplicate test as TryAssignTask. The task goes to the top without running any
		// assign rules or map updates.
		if (_assignedTasks.Any(t => t.Task == task || t.Name.Equals(task.Name, StringComparison.Ordinal)))
		{
			return;
		}

		InsertTask(new CellTaskContext(task, this), 0);
	}

	public void InsertTask(CellTaskContext taskContext, int index)
    {
        _assignedTasks.Insert(index, taskContext);
        // Capacity follows the first worker-required task, so an insert can lower it; extra
        // workers are removed before production is recomputed.
        CheckWorkersCount();
        UpdateProductivity();
        NotifySubscribers();
    }

    public CellTaskContext FindTask(string task)
    {
        // Exact ordinal name match among wrappers; GetTask below searches the model tasks instead.
        return AssignedTasks.FirstOrDefault(temp => temp.Name.Equals(task, StringComparison.Ordinal));
    }

	public CellTask GetTask(string taskName)
	{
		return _cell.Tasks.FirstOrDefault(x => x.Name.Equals(taskName, StringComparison.Ordinal));
	}

    public bool HasTask(string taskName)
    {
        return FindTask(taskName) != null;
    }

	public bool HasTaskEndsWith(string taskNameEndsWith)
	{
		return AssignedTasks.Any(temp => temp.Name.EndsWith(taskNameEndsWith, StringComparison.Ordinal));
	}

    public void AddCultDefaultTask()
    {
        // Only FinalEventId is set, so AddTask's name check compares against whatever Name a new
        // CellTask has by default.
        var task = new CellTask
        {
            FinalEventId = "Trade"
        };
        AddTask(task);
    }

    public void RemoveTask(CellTask task)
    {
        var taskContext = _assignedTasks.FirstOrDefault(c => c.Task == task);
        if (taskContext == null)
        {
            return; // don't have this task
        }

        RemoveTask(taskContext);
    }

    public void RemoveTask(CellTaskContext taskContext)
    {
        // Only detaches the wrapper and clears the cached effect task; rules, sources and workers
        // are untouched, and CancelTask is the full teardown.
        _assignedTasks.Remove(taskContext);
        if (_activeEffectTask == taskContext)
        {
            _activeEffectTask = null;
        }
        NotifySubscribers();
    }

    /// <summary>
    /// silentMode skips the task's cancel event; disableTasksRefresh leaves the triggered
    /// abilities of the remaining tasks alone.
    /// </summary>
    public void CancelTask(CellTaskContext taskContext, bool removeWorkers = true, bool immediately = true, bool silentMode = false, bool disableTasksRefresh = false)
    {
        // Null is ignored. With immediately false the task is only queued once for AfterTurn, and
        // none of the teardown below runs yet.
        if (taskContext == null)
        {
            return;
        }

		if (!immediately)
		{
			if (!_removingTasks.Contains(taskContext))
			{
				_removingTasks.Add(taskContext);
			}
			return;
		}
		
        // The cancel event (unless silent) and CancelRules apply only to unfinished tasks;
        // finished ones skip straight to RemovedRules.
        if (taskContext.Progress < taskContext.Complexity)
        {
            if (!silentMode && !string.IsNullOrEmpty(taskContext.CancelEventId))
            {
                GameContext.Current.RunEvent(taskContext.CancelEventId, this);
            }

            foreach (var rule in taskContext.Task.CancelRules)
            {
                rule.Initialize(taskContext.Task, this);
                rule.Cancel();
            }
        }

        // RemovedRules run for every task that is actually removed, finished or not.
        foreach (var rule in taskContext.Task.RemovedRules)
        {
            rule.Initialize(taskContext.Task, this);
            rule.Removed();
        }
        
        // Each source is detached from the global resource keyed by its resource id; the indexer
        // throws for an unknown id.
        foreach (var kvp in taskContext.Sources)
        {
            GameContext.Current.ResourcesContext[kvp.Key].RemoveSource(kvp.Value);
        }

        RemoveTask(taskContext);

		// Workers are removed before the other tasks' abilities are refreshed, so those abilities
		// see the emptied cell.
		if (removeWorkers)
        {
			while (WorkersCount > 0)
			{
				RemoveWorker();
			}
        }

		var assignedTasks = disableTasksRefresh ? Enumerable.Empty<CellTaskContext>() : AssignedTasks;
        foreach (var task in assignedTasks)
        {
            var abilities = task.TriggeredAbilities.Where(x => x.CanActivate(TaskTimingPhase.OnSourceChanged));
            foreach (var ability in abilities)
            {
                ability.Activate();
            }
        }

	    // Runs even when removeWorkers is false, because removing a worker-required task can lower
	    // Capacity.
	    while (WorkersCount > Capacity)
	    {
		    RemoveWorker();
	    }

	    UpdateProductivity();
		NotifySubscribers();
    }

    public override void OnDependencyChanded()
	{
	    // Refreshes this cell's own subscribers whenever something it depends on changes.
	    base.OnDependencyChanded();
		NotifySubscribers();
	}

	private void CheckWorkersCount()
	{
		while (WorkersCount > Capacity)
		{
			RemoveWorker();
		}
	}

	public void AddPopulationModifier(float modifier)
    {
        // Percentages multiply: adding 20 scales by 1.2, and removing 20 divides by 1.2, so 1.0
        // becomes 1.2 and then 1.0 again. Adding 20 twice gives 1.44.
        var change = 1f + modifier * 0.01f;
        PopulationModifier *= change;
    }

    public void RemovePopulationModifier(float modifier)
    {
        var change = 1f / (1f + modifier * 0.01f);
        PopulationModifier *= change;
    }

    public bool ImprovementInProgress()
    {
        // Matches the improvement-in-progress and wonder-in-progress template names; AfterTurn
        // uses this to clear tasks that an improvement displaces.
        return _assignedTasks.Any(t =>
            t.Name == ImprovementProgressTaskTemplate.TaskName ||
			t.Name == WonderInProgressTaskTemplate.TaskName
        );
    }

    public bool HasBuildedImprovementsOrInprogress()
    {
        return ImprovementInProgress() || HasAnyImprovement;
    }

    public bool HasAnyImprovement => GetLastImprovement() != null;

    public int GetMaxImprovementLevel()
    {
		// These four land types report -1 and permit no improvement level; reading CellLandType
		// throws if the land type id is unknown.
		if (CellLandType.ID == "e_thicket" || CellLandType.ID == "e_wildgrove" ||
			CellLandType.ID == "e_swamp_gathering" || CellLandType.ID == "e_swamp_hunting")
		{
			return -1;
		}

        var improvements = AssignedTasks.Where(x => x.IsImprovement).ToArray();

        if (improvements.Length == 0)
        {
            return 0;
        }

        // Each improvement task's name must be a key in Improvements, or the lookup throws.
        return improvements.Select(x => GameContext.Current.Improvements[x.Name]).Max(x => x.Level);
    }

    public CellTaskContext GetWonderTask()
    {
        return AssignedTasks.FirstOrDefault(x => x.IsWonder);
    }
    
    public CellTaskContext GetLastImprovement()
    {
        // Returns the highest-level improvement, not the most recently assigned one.
        // OrderByDescending is stable, so among equal levels the one earliest in the list wins.
        return AssignedTasks.Where(x => x.IsImprovement).OrderByDescending(x => GameContext.Current.Improvements[x.Name].Level).FirstOrDefault();
    }

    public List<Improvement> GetImprovements()
    {
        return AssignedTasks.Where(x => x.IsImprovement).Select(x => GameContext.Current.Improvements[x.Name]).ToList();
    }

    public string StrategicImprovementsMapObjectId
	{
		get => _cell.StrategicImprovementsMapObjectId;
		set => _cell.StrategicImprovementsMapObjectId = value;
	}
	
	public ContextList<StrategicImprovementContext, StrategicImprovement> StrategicImprovements;
	public ContextList<StrategicImprovementUpgradeContext, StrategicImprovementUpgrade> StrategicImprovementUpgrades;
	
	public void AddStrategicImprovement(StrategicImprovement model)
	{
		// The wrapper holds model.Clone() instead of the passed model and starts at Level 1.
		var copy = model.Clone();
		var strategicImprovement = new StrategicImprovementContext(this, copy);
		strategicImprovement.Level = 1;
		StrategicImprovements.Add(strategicImprovement);
		UpdateProductivity();
		NotifySubscribers();
	}

	public void AddStrategicImprovementUpgrade(StrategicImprovementUpgrade model)
	{
		StrategicImprovementUpgrades.Add(new StrategicImprovementUpgradeContext(model, this));
		NotifySubscribers();
	}

	public int GetStrategicImprovementsLevel()
	{
		if (StrategicImprovements.Count == 0)
		{
			return 0;
		}
		// Reports only the first strategic improvement's level, or 0 when there is none.
		return StrategicImprovements.First().Level;
	}

	public float GetAdministrativeDiscountToCost(string resourceId)
	{
		return 0f;
	}

	public float BonusFromFortress
	{
		get => _cell.BonusFromFortress;
		set
		{
			_cell.BonusFromFortress = value;
			NotifySubscribers();
		}
	}

	public List<ModifierModifiers> GetAllModifierModifiers()
	{
		return AssignedTasks.Select(t => t.ModifierModifiers).Where(m => m != null).ToList();
	}

	public string GetBonusTextForLand()
	{
		// Thicket and swamp gathering show savanna bonuses, and wildgrove shows grassland ones.
		// Amounts use "0.#", so 2 prints "+2" and 1.5 prints "+1.5". A resource id missing from
		// ResourceToIcon throws.
		var cellLandType = CellLandType;
		if (cellLandType.ID == "e_thicket" || cellLandType.ID == "e_swamp_gathering")
		{
			cellLandType = GameContext.Current.CellLandTypes["e_savanna"];
		}
		if (cellLandType.ID == "e_wildgrove")
		{
			cellLandType = GameContext.Current.CellLandTypes["e_grassland"];
		}
		return string.Join(" ", cellLandType.Bonus
			.Select(x => $"+{x.Amount:0.#} <icon={Consts.Resource.ResourceToIcon[x.ResourceId]}/>")
			.ToArray());
	}

	public Dictionary<string, float> GetImprovementBonus()
	{
		var specialBonus = new Dictionary<string, float>();
		// Based only on the highest-level improvement; returns an empty dictionary when the cell
		// has none.
		var improvement = GetLastImprovement();
		if (improvement == null)
		{
			return specialBonus;
		}

		var modifierModifiersTasks = ModifierModifiersTasks;
		foreach (var price in improvement.Prices)
		{
			// Per resource: price times the temple/palace multiplier times ProductivityModifier,
			// then improvement modifiers, then "builds" modifier modifiers. Example: price 4,
			// multiplier 1 and ProductivityModifier 1.5 give 6; an add of 1 and a multiplier of 2
			// give (6 + 1) * 2 = 14.
			var bonusAmount = 0f;
			var multiplier = 1f;
			if (improvement.Name == "temple" || improvement.Name == "palace")
			{
				multiplier = GameContext.Current.TempleBonusModifier;
			}
			bonusAmount += price.Value * multiplier * ProductivityModifier;

			var mods = GameContext.Current.GetImprovementModifiers(improvement.Name).GetResourceModifierFor(price.Key, ImprovementModifiersType.Bonus);

			bonusAmount = (bonusAmount + mods.AddModifier) * mods.MultiplyModifier;

			bonusAmount = ModifierModifiers.ApplyModifyModifiers(bonusAmount, price.Key, "builds", modifierModifiersTasks);

			specialBonus.Add(price.Key, bonusAmount);
		}

		return specialBonus;
	}

	public bool IsCellAttacked()
	{
		// Counts the society-attack task and three named raid, subjugation and annexation tasks.
		return HasTask(CellUnderSocietyAttack.TaskName)
		       || AssignedTasks.Any(t => t.Name == "task_raid_society_name" || t.Name == "task_subjugation_society_name" || t.Name == "task_annexation_society_name");
	}

	public string GetLandBonusText()
	{
		var cellLandType = CellLandType;
		var bonusText = string.Join(" ", cellLandType.Bonus
			.Select(x => $"+{x.Amount:0.#} <icon={Consts.Resource.ResourceToIcon[x.ResourceId]}/>")
			.ToArray());
		if (HasSociety && SocietyContext.ControlType != SocietyControlType.Independent)
		{
			float removeBonus = SocietyContext.GetRemoveArmyModifier(this);
			// Army per cell times 0.002 times the removal modifier, shown only at 0.1 or above.
			// Army 100 with modifier 1 adds "+0.2" with a sword icon; army 40 gives 0.08 and is
			// left out.
			float armyBonus = SocietyContext.GetArmyPerCell(this) * 0.002f * removeBonus;
			if (armyBonus >= 0.1)
			{
				bonusText += $" +{armyBonus:0.#} <icon=sword/>";
			}
		}
		// The localized text receives three arguments: the Egypt cell population modifier times
		// 1000, the bonus text and the region bonus to the population limit.
		return LocalizationManager.Get("ability_improve_society_population_region_bonus",
			new object[]{GameContext.Current.GetEgyptCellPopulationModifier()*1000,
				bonusText,
				Events.PopulationLimitFromRegions.BonusToLimit});
	}

	public void UpdateStrategicImprovements()
	{
		// Does nothing unless the create-society task is assigned, since the bonuses are written
		// into that task's prices.
		var createSocietyTask = FindTask(CreateSocietyTaskTemplate.TaskName);
		if (createSocietyTask == null)
		{
			return;
		}
		
		// Only improvements with a matching upgrade are processed, plus resource development once
		// any explored strategic-resource task exists.
		var strategicImprovements = StrategicImprovements
			.Where(x => StrategicImprovementUpgrades.Any(y => y.StrategicImprovementId == x.Id)).ToList();

		var developmentStrategicImprovement = StrategicImprovements.FirstOrDefault(x => x.Id == "resource_development");
		if (developmentStrategicImprovement != null)
		{
			if (AssignedTasks.Count(x => x.IsStrategicResource && x.StrategicResourceExplored) > 0)
			{
				strategicImprovements.Add(developmentStrategicImprovement);
			}
		}
		
		foreach (var improvement in strategicImprovements)
		{
			if (improvement.Id == "resource_development")
			{
				if (ID == "ED03")
				{
					// Only cell "ED03" raises the global flag for resource development.
					GameContext.Current.Events["globals"].Set("StrategicResourceDeveloped", true);
				}
			}
			else
			{
				// First cannot fail here, because the filter above kept only improvements with a
				// matching upgrade.
				var strategicImprovementUpgrade = StrategicImprovementUpgrades.First(x => x.StrategicImprovementId == improvement.Id);
				foreach (var bonus in strategicImprovementUpgrade.Bonuses)
				{
					if (!createSocietyTask.PriceModifiers.ContainsKey(bonus.Key))
					{
						createSocietyTask.PriceModifiers.Add(bonus.Key, new TaskPriceModifiers());
					}
					// Each bonus is added both to the price modifier and to the price itself.
					// Every call adds the bonuses again and raises each processed improvement's
					// level by 1.
					var value = bonus.Value;				
					createSocietyTask.PriceModifiers[bonus.Key].AddModifier += value;
					createSocietyTask.Prices[bonus.Key] += value;
				}
				createSocietyTask.UpdateProductivity(WorkersCount);
				// SocietyContext is read without a HasSociety check, so an assigned create-society
				// task is expected to mean a society exists.
				if (SocietyContext.ControlType != SocietyControlType.Independent)
				{
					SocietyContext.UpdateCellResources(this);
				}
			}
			improvement.Level += 1;
		}
	}

	public float GetStrategicResourceBonusFromRegion()
	{
		return 0f;
	}

	/// <summary>
	/// Static and shared by every instance; filled by each constructor and emptied only by Flush.
	/// </summary>
	private static Dictionary<Cell, CellContext> _liveCells = new Dictionary<Cell, CellContext>();
	/// <summary>
	/// The one model this context wraps; nearly every property reads or writes it directly.
	/// </summary>
	[ReflectionCompare.DoNotCompare]
	private readonly Cell _cell;
}
