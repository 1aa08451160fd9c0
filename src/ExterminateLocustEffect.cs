using UnityEngine;

/// <summary>
/// После выполнения задания добавить прибыль клетки в соответствующий ресурс
/// Кол-во прибавляемых ресурсов зависит от кол-ва работников в клетке
/// </summary>
public class ExterminateLocustEffect : Effect
{
	public ExterminateLocustEffect()
	{
	}

	protected override void ResolveEffect()
	{
		Debug.LogError("Exterminate Task effect");

		var cell = Source.Cell;
		// Float casts avoid integer division: 3 workers with capacity 2 give 3/4 = 0.75.
		float workerMult = (float)cell.WorkersCount / (float)(cell.Capacity * 2);
		foreach(var resKey in cell.CellResources.Keys)
		{
			// Only resources with positive productivity pay out.
			if(cell.CellResources[resKey].Productivity > 0)
			{
				var mult = cell.CellResources[resKey].Productivity * workerMult;
				GameContext.Current.ResourcesContext[resKey].Count += mult;
			}
		}
		GameContext.Current.NotifySubscribers();
	}
}
