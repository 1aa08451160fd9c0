/*
 * Reveals nine fixed Egypt-map cells in turn. Each is a queued coroutine that explores the cell,
 * runs "ExploreManager" on it, then waits half a second.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Events
{
	public class ExploreEgyptCheat : GameEvent
	{
		readonly string[] _targets = new string[]
		{
			"ED01",
			"ED02",
			"ED04",
			"ED05",
			"ED06",
			"ED07",
			"ED08",
			"ED09",
			"ED10"
		};

		public override void Begin()
		{
			for (int i = 0; i < _targets.Length; i++)
            {
				// Each loop pass has its own cell variable, so each queued lambda keeps its own
				// cell.
				var cell = GC.Egypt.Cells[_targets[i]];
                EffectQueue.Add(() => Explore(cell));
			}

        }

        IEnumerator Explore(CellContext cell)
		{
            cell.IsExplored = true;
            cell.IsVisible = true;
            cell.CancelTask(cell.FindTask("task_explore"));
            cell.UpdateProductivity();
            cell.NotifySubscribers();

            GC.RunEvent("ExploreManager", cell);

            yield return new UnityEngine.WaitForSeconds(0.5f);
        }
	}
}
