/*
 * Queues the target's cell for disease spread, at most three times per game turn across all
 * instances. A single static coroutine drains that queue. It waits while the
 * RandomEpidemicSpreaded event is still running and skips cells that already have a disease task.
 * For each other cell it runs that event with the source cell's disease task attached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpreadDiseaseEffect : Effect
{
    private static Coroutine _spreadCoroutine;
	private static Dictionary<int, int> _spreadPerTurn = new Dictionary<int, int>();

    private static Stack<CellContext> _spreadQueue = new Stack<CellContext>();

	public SpreadDiseaseEffect()
	{
	}

	protected override void ResolveEffect()
	{
		if(Target == null)
		{
			Debug.LogWarning("SpreadDiseaseEffect: Target is null");
			return;
		}

		if(!_spreadPerTurn.ContainsKey(GameContext.Current.Turn))
		{
			_spreadPerTurn.Add(GameContext.Current.Turn, 0);
		}
		// The check comes before the increment, so counts 0, 1 and 2 pass: three spreads per turn.
		if(_spreadPerTurn[GameContext.Current.Turn] > 2) return;
		_spreadPerTurn[GameContext.Current.Turn]++;
		
		var cell = Target.Cell;
		
		_spreadQueue.Push(cell);
        // Only one coroutine drains the shared stack; later calls just push cells onto it.
        if (_spreadCoroutine == null) _spreadCoroutine = CoroutineHelper.Instance.StartCoroutine(WaitForEventReady());
    }

    private IEnumerator WaitForEventReady()
    {
		while (_spreadQueue.Count > 0)
		{
			while (GameContext.Current.Events["RandomEpidemicSpreaded"].IsRun &&
				   !GameContext.Current.Events["RandomEpidemicSpreaded"].IsEnd)
			{
				yield return null;
			}
			var cell = _spreadQueue.Pop();
			if (cell.HasTask("task_disease_name")) continue;

			var sourceTask = Source.Cell.FindTask("task_disease_name");
			if (sourceTask == null) break;
			
			GameContext.Current.Events["RandomEpidemicSpreaded"].Set("SourceTask", sourceTask.Task);
			GameContext.Current.RunEvent("RandomEpidemicSpreaded", cell);
			yield return null;
		}
		// Clearing this lets the next ResolveEffect start a fresh coroutine.
		_spreadCoroutine = null;
    }
}
