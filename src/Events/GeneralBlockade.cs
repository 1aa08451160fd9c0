/*
 * Marks regions as blockaded: a region whose every blocker is either held by a hostile independent
 * society or is itself already blockaded gets a blockade task, credited to the nearest hostile
 * society found by searching outward. UpdateState repeats passes until nothing changes, so
 * blockades spread along chains of regions, and Begin runs it once. The event never ends on its
 * own, and LaterStep empties both camera-focus queues each step.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Events
{
	public class GeneralBlockade : GameEvent
	{
		private List<string>  _blockedRegions = new List<string>();
		private readonly List<string>  _unblockedRegions = new List<string>();

		private bool _notify;

		public override void Begin()
		{
			UpdateState();
			_notify = true;
		}
		public override bool IsEnded()
		{
			return false;
		}
		public void UpdateState()
		{
			// Starts true so the first pass runs; any new blockade sets it again, because that
			// cell can now count as blocked for the regions it blocks.
			bool changed = true;
			List<CellContext> allCells = GC.Egypt.GetAllCells();
			// Pass limit: if the state has not settled after 10000 passes, the loop logs an error
			// and stops.
			int i = 10000;
			while (changed)
			{
				changed = false;
				for (int j = 0; j < allCells.Count; j++)
				{
					// ED03 is never blockaded, and cells that already carry the task are skipped,
					// so each cell is marked only once.
					if ((allCells[j].ID != "ED03") && (!allCells[j].HasTask(BlockadeTaskTemplate.TaskName)))
					{
						string[] blockedBy = GC.Regions[allCells[j].ID].BlockedBy;
						// A region qualifies only if ED03 is not among its blockers.
						if (!blockedBy.Any((string x) => x == "ED03") && blockedBy.All(new System.Func<string, bool>(this.IsCellBlocked)))
						{
							changed = true;
							CellContext cellContext = this.FindBlocker(allCells[j].ID);
							BlockadeTaskTemplate t = new BlockadeTaskTemplate(cellContext);
							TaskTemplate.CreateTaskFrom<BlockadeTaskTemplate>(t, allCells[j], null, false);
							SocietyContext societyContext = GC.Societies[cellContext.SocietyId];
							// Adds the region to the blocking society's BlockedRegions list.
							societyContext.BlockedRegions.Add(allCells[j].ID);
						}
					}
				}
				i--;
				if (i == 0)
				{
					Debug.LogError("General blockade: infinity looping for blockade.");
					break;
				}
			}
		}
		public void ShowBlockedRegion()
		{
			if (_blockedRegions.Count > 0)
			{
				string regID = _blockedRegions[0];
				UI.MoveCameraTo(GC.GetCell(regID));
				_blockedRegions.RemoveAt(0);
			}
		}
		public void NotifyUnblocked(CellContext unblockedRegion)
		{
		}
		public void ShowUnblockedRegion()
		{
			if (_unblockedRegions.Count > 0)
			{
				string regID = _unblockedRegions[0];
				UI.MoveCameraTo(GC.GetCell(regID));
				_unblockedRegions.RemoveAt(0);
			}
		}
		public override void LaterStep()
		{
			_blockedRegions.Clear();
			_unblockedRegions.Clear();
		}

		private bool IsCellBlocked(string id)
		{
			CellContext cell = GC.Egypt.Cells[id];
			if (cell.HasTask(BlockadeTaskTemplate.TaskName)) return true; // intermediate cell already has the blockade task
			if (cell.HasSociety)
			{
				SocietyContext society = GC.Societies[cell.SocietyId];
				return society.PlayerRelationship().RelationshipId == "hostile" && society.ControlType == SocietyControlType.Independent;
			}
			return false;
		}

		private CellContext FindBlocker(string cellId)
		{
			// Walks outward through BlockedBy one layer at a time. It checks each cell in the
			// current layer and returns the first one held by a hostile independent society;
			// otherwise it gathers those cells' own blockers as the next layer. After 1000 layers
			// it logs an error and falls back to the cell itself.
			List<string> currentCells = GC.Regions[cellId].BlockedBy.ToList();
			int i = 1000;
			List<string> nextCells;
			while (true)
			{
				nextCells = new List<string>();
				for (int j = 0; j < currentCells.Count; j++)
				{
					var blockerCell = GC.Egypt.Cells[currentCells[j]];
					if (blockerCell.HasSociety)
					{
						SocietyContext society = GC.Societies[blockerCell.SocietyId];
						bool cellIsBlocker = society.PlayerRelationship().RelationshipId == "hostile" && society.ControlType == SocietyControlType.Independent;
						if (cellIsBlocker)
							return blockerCell;
					}
					nextCells.AddRange(GC.Regions[blockerCell.ID].BlockedBy);
				}
				currentCells = nextCells;
				i--;
				if (i == 0)
				{
					Debug.LogError("General blockade: unreached blocker for " + cellId);
					break;
				}
			}
			// we should never get here
			return GC.Egypt.Cells[cellId];
		}
	}
}
