/*
 * Builds context wrappers for a Map's objects and cells, keyed by ID, and gives filtered views of
 * the cells. Each filter method clears and refills one private list and returns it, so a list
 * returned earlier is overwritten by the next call to the same method. Turn runs Turn on every
 * active cell, then AfterTurn on the active cells found again after those turns.
 */
using System;
using System.Collections.Generic;

public class MapContext : Context {
   
	public Dictionary<string, CellContext> Cells;
	public Dictionary<string, MapObjectContext> MapObjects;
	
	[ReflectionCompare.DoNotCompare]
	private Map map;

	private List<CellContext> allCells;
	
	[ReflectionCompare.DoNotCompare]
	private List<CellContext> activeCells = new List<CellContext>();
	[ReflectionCompare.DoNotCompare]
	private List<CellContext> cellWithActiveTasks = new List<CellContext>();
	[ReflectionCompare.DoNotCompare]
	private List<CellContext> visibleCells = new List<CellContext>();
	
	public MapContext(Map _map)
	{
		map = _map;

		// Map object IDs are matched case-insensitively; a duplicate makes Add throw, which is
		// caught and logged, so the first object with that ID is kept.
		MapObjects = new Dictionary<string, MapObjectContext>(StringComparer.OrdinalIgnoreCase);
		foreach (MapObject m in map.MapObjects) {
		    try { MapObjects.Add(m.ID, new MapObjectContext(m, map.Name)); }
            catch { UnityEngine.Debug.LogError("Item alredy exists: " + m.ID); }
		}
		
		// Cells use the default, case-sensitive string comparer.
		Cells   = new Dictionary<string, CellContext>();
		foreach (Cell c in map.Cells) {
			Cells.Add(c.ID, new CellContext(c));
		}
		
		// A snapshot of the cells at construction; SetAllCells can replace it, and it is not kept
		// in step with Cells afterwards.
		allCells = new List<CellContext>(Cells.Values);
	}
	

	public float BoundsX{
		get{return map.BoundsX;}
	}
	public float BoundsY{
		get{return map.BoundsY;}
	}
	public float ScaleX{
		get{return map.ScaleX;}
	}
	public float ScaleY{
		get{return map.ScaleY;}
	}
	public string Name{
		get{return map.Name;}
	}
	
	//id of subcontext model to which this context is sibscribed to
	public override Guid ModelID()
    {
       return map.ModelID;
    }
	
	public List<CellContext> GetActiveCells()
	{
		activeCells.Clear ();
		foreach(KeyValuePair<string, CellContext> cp in Cells)
		{
			// A cell counts as active if it has any workers or can process a task;
			// GetCellsWithActiveTasks below needs both workers and tasks.
			if(cp.Value.WorkersCount > 0
                || cp.Value.CanProcessTask)
			{
				activeCells.Add(cp.Value);
			}
		}
		return activeCells;
	}
	
	public List<CellContext> GetCellsWithActiveTasks()
	{
		cellWithActiveTasks.Clear ();
		foreach(KeyValuePair<string, CellContext> cp in Cells)
		{
			if(cp.Value.WorkersCount > 0
				&& cp.Value.TasksCount > 0)
			{
				cellWithActiveTasks.Add(cp.Value);
			}
		}
		return cellWithActiveTasks;
	}

	public List<CellContext> GetVisibleCells()
	{
		visibleCells.Clear ();
		foreach(KeyValuePair<string, CellContext> cp in Cells)
		{
			if(cp.Value.IsVisible)
			{
				visibleCells.Add(cp.Value);
			}
		}
		return visibleCells;
	}
	
	public List<CellContext> GetAllCells()
	{
		return allCells;
	}
	
	public void SetAllCells(List<CellContext> cells)
	{
		allCells = cells;
	}

	public void Turn()
	{
		foreach(CellContext cc in GetActiveCells())
		{
			cc.Turn ();
		}
		// GetActiveCells rebuilds the same list, so this loop sees the cells that are active after
		// all Turn calls, not the set from the first loop.
		foreach(CellContext cc in GetActiveCells())
		{
			cc.AfterTurn ();
		}
	}
}
