/*
 * Wraps a Building for game logic. Each constructed context records every level of its building in
 * a static map keyed by level ID, so GetLevel and GetBuildingForLevel can resolve a level and its
 * owning context from an ID alone. Properties read either building-wide data or
 * Levels[CurrentLevel], and each property setter calls NotifySubscribers after writing. The
 * validation properties check that level's requirements against GameContext.Current to produce
 * CanBeBuilded, which Build tests before handing the level to StartBuilding.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingContext : Context, System.IComparable<BuildingContext>
{
    public BuildingContext(Building b)
    {
        _building = b;
        foreach (var level in b.Levels)
        {
            // Dictionary.Add throws ArgumentException if a level ID is already in the shared map,
            // so Flush must run before contexts are rebuilt from the same data.
            levels_map.Add(level.ID, new Tuple<BuildingLevel, BuildingContext>(level, this));
        }
    }

	/// <summary>
	/// A missing ID throws inside the try, and the catch logs it and returns null, so callers must
	/// handle null.
	/// </summary>
	public static BuildingLevel GetLevel(string id) {
		BuildingLevel level = null;
		try {
			level = levels_map[id].First;
		}
		catch {
			Debug.LogError("No building level with ID: " + id);
		}
        return level;
    }

	/// <summary>
	/// Empties the map shared by every BuildingContext, so both lookups return null until new
	/// contexts are constructed.
	/// </summary>
	public static void Flush() {
		levels_map.Clear();
	}

    /// <summary>
    /// Same lookup as GetLevel, but returns the context that registered the level.
    /// </summary>
    public static BuildingContext GetBuildingForLevel(string id) {
        BuildingContext building = null;
		try {
			building = levels_map[id].Second;
        }
		catch {
			Debug.LogError("No building for level with ID: " + id);
        }
        return building;
    }

    public int CompareTo(BuildingContext other)
    {
        return this.Index.CompareTo(other.Index);
    }

    #region INITIALIZATION_MAP
	public Dictionary<string, object> InitializationMap {
		get { return _building.InitializationMap; }
	} 

	/// <summary>
	/// Inserts or overwrites the entry in the building's own dictionary, and unlike the property
	/// setters does not notify subscribers.
	/// </summary>
	public void Set(string key, object value) {
		if (InitializationMap.ContainsKey(key))
			InitializationMap[key] = value;
		else 
			InitializationMap.Add(key, value);
	}
    #endregion

    #region BUILDING_INIT_DATA
    public string ID {
		get { return _building.ID; }
	}

	public int X {
		get { return _building.X; }
	}

	public int Y {
		get { return _building.Y; }
	}

	/// <summary>
	/// Flattens grid coordinates into a zero-based index with three Y values per X, which CompareTo
	/// sorts by: X=2, Y=3 gives (3-1)+(2-1)*3 = 5, and X=1, Y=1 gives 0.
	/// </summary>
	public int Index {
		get { return (Y - 1) + ((X - 1) * 3); }
	}

	public string ImageId {
		get { return _building.ImageId; }
	}

	public string Name { 
		get { return _building.Name; }
	}

	public string Description {
		get { return _building.Description; }
	}

	public List<string> Arrows {
		get { return _building.Arrows; }
	}

	public int CurrentLevel {
		get { return _building.CurrentLevel; }
		// The value is not range-checked, and anything outside 0..LevelsCount-1 makes every
		// current-level property below throw when read.
		set {
			_building.CurrentLevel = value;
			NotifySubscribers();
		}
	}

	public int LevelsCount {
		get { return _building.Levels.Count; }
	}

    public List<BuildingLevel> Levels {
        get {
            NotifySubscribers();
            return _building.Levels;
        }
    }
    #endregion

    #region CURRENT_LEVEL
    public string BuildingLevelID {
		get { return _building.Levels[CurrentLevel].ID; }
	}

	public bool IsRequiredEvent {
		get { return _building.Levels[CurrentLevel].IsRequiredEvent; }
		set {
			_building.Levels[CurrentLevel].IsRequiredEvent = value;
			NotifySubscribers();
		}
	}

	public string RequiredText {
		get { return _building.Levels[CurrentLevel].RequiredText; }
		set {
			_building.Levels[CurrentLevel].RequiredText = value;
			NotifySubscribers();
		}
	}

	/// <summary>
	/// Advances only while a higher level exists, so on the last level nothing changes and no
	/// notification is sent.
	/// </summary>
	public void NextLevel() {
		if (CurrentLevel < LevelsCount - 1)
            CurrentLevel++;
	}

	public override System.Guid ModelID ()
	{
		return _building.ModelID;
	}

	public string Animation {
		get { return _building.Levels[CurrentLevel].Animation; }
	}

	public int Capacity {
		get { return _building.Levels[CurrentLevel].Capacity; }
		set { 
			_building.Levels[CurrentLevel].Capacity = value;
			NotifySubscribers();
		}
	}

	public int Complexity {
		get { return _building.Levels[CurrentLevel].Complexity; }
		set { 
			_building.Levels[CurrentLevel].Complexity = value;
			NotifySubscribers();
		}
	}

	public float Price {
		get { return _building.Levels[CurrentLevel].Price; }
		set { 
			_building.Levels[CurrentLevel].Price = value;
			NotifySubscribers();
		}
	}

	public string BonusDescription {
		get { return _building.Levels[CurrentLevel].BonusDescription; }
		set { 
			_building.Levels[CurrentLevel].BonusDescription = value;
			NotifySubscribers();
		}
	}

	public bool Builded {
		get { return _building.Levels[CurrentLevel].Builded; }
		set {
			_building.Levels[CurrentLevel].Builded = value;
			NotifySubscribers();
		}
	}

	public string EventId {
		get { return _building.Levels[CurrentLevel].EventId; }
	}

	public List<string> Cells {
		get { return _building.Levels[CurrentLevel].Cells; }
	}

	public List<string> BuildedCells {
		get { return _building.Levels[CurrentLevel].BuildedCells; }
	}

	public List<string> RequiredBuildings {
		get { return _building.Levels[CurrentLevel].RequiredBuildings; }
	}
	public List<string> RequiredTechs {
		get { return _building.Levels[CurrentLevel].RequiredTechs; }
	}
    #endregion

    #region BUILDING_VALIDATION
    /// <summary>
    /// Requires all of these: no building in progress anywhere, current level not the built last
    /// level, its cells explored and free of societies, its techs explored, its required levels
    /// built, and no required event pending.
    /// </summary>
    public bool CanBeBuilded {
		get { return GameContext.Current.CurrentBuilding == null && !AllLevelsBuilded && AllCellsExplored && AllTechsExplored && AllBuildingsBuilded && AllCellsUnderControl && !IsRequiredEvent
 			&& !IsOnProgress;
		}
	}

	/// <summary>
	/// Все уровни  этого здания построены?
	/// </summary>
	/// <value>The all levels builded.</value>
	public bool AllLevelsBuilded {
		get {
			var result = true;

			// Only the last level being built counts, and a built lower level still yields false.
			return CurrentLevel == (_building.Levels.Count - 1) && Builded == result;
		}
	}

	/// <summary>
	/// Все клетки на которых могут быть построены это сдание, открыты?
	/// </summary>
	/// <value><c>true</c> if all cells explored; otherwise, <c>false</c>.</value>
	public bool AllCellsExplored {
		get {
			// A cell ID that FindCell cannot resolve counts as unexplored, and an empty Cells list
			// yields true.
			foreach (string cell_id in Cells) {
                CellContext c = GameContext.Current.FindCell(cell_id);
				if (c == null || !c.IsExplored) return false;
			}

			return true;
		}
	}


	/// <summary>
	/// Открыты все технологии для постройки текущего уровня
	/// </summary>
	/// <value><c>true</c> if all techs explored; otherwise, <c>false</c>.</value>
	public bool AllTechsExplored {
		get {
			foreach (var tech in RequiredTechs) {
				// An unknown tech is logged and treated as unexplored, which blocks building.
				if (!GameContext.Current.Techs.ContainsKey(tech)) {
					Debug.LogWarning("No such tech in GameContext: " + tech);
					return false;
				}
				if (!GameContext.Current.Techs[tech].Explored)
					return false;
			}

			return true;
		}
	}


	/// <summary>
	/// Все необходимые здания построены?
	/// </summary>
	/// <value><c>true</c> if all buildings builded; otherwise, <c>false</c>.</value>
	public bool AllBuildingsBuilded {
		get {
            foreach (var level_id in RequiredBuildings) {
                // GetLevel returns null for an unknown id, so an unknown id in RequiredBuildings
                // counts as not built.
                BuildingLevel lvl = BuildingContext.GetLevel(level_id);
                if(lvl == null || !lvl.Builded)
                    return false;
			}
			return true;
		}
	}


	/// <summary>
	/// Все клетки подвластны игроку?
	/// </summary>
	/// <value><c>true</c> if all cells under control; otherwise, <c>false</c>.</value>
	public bool AllCellsUnderControl {
		get {
			foreach (string cell_id in Cells) {
				var cell_ctx = GameContext.Current.FindCell(cell_id);
			    if (cell_ctx == null || cell_ctx.HasSociety) return false;
			}

			return true;
		}
	}

	/// <summary>
	/// Это здание строится на глобалкарте в данный момент?
	/// </summary>
	/// <value><c>true</c> if is on progress; otherwise, <c>false</c>.</value>
	public bool IsOnProgress {
		get {
			// The object casts force a reference comparison, so only this exact context instance
			// matches.
			return GameContext.Current.CurrentBuilding != null && (object) GameContext.Current.CurrentBuilding.Building == (object)this;
		}
	}
    #endregion

    #region Действия_над_зданиями
    /// <summary>
    /// Cancels whatever building GameContext has in progress, which may not be this one.
    /// </summary>
    public void Cancel() {
        GameContext.Current.CancelCurrentBuilding();
		NotifySubscribers();
	}

	public bool Build() {
		if (!CanBeBuilded) 
			return false;
		
		GameContext.Current.StartBuilding(Levels[CurrentLevel]);
		NotifySubscribers();

		return true;
    }
    #endregion

    #region local_vars
	private Building _building;
	/// <summary>
	/// Shared by all instances and filled by their constructors, with each value pairing a level
	/// with its owning context.
	/// </summary>
	private static Dictionary<string, Tuple<BuildingLevel, BuildingContext>> levels_map = new Dictionary<string, Tuple<BuildingLevel,BuildingContext>>();
    public List<Tuple<CellTaskContext, CellContext>> ActiveCellTasks = new List<Tuple<CellTaskContext, CellContext>>();
    #endregion
}
