/*
 * Adds a worker to each explored Egypt-map cell that has none, first raising the population limit
 * and the population by that cell count.
 */
namespace Events
{
	using System.Linq;

    using UnityEngine;

    public class CreateWorkersAtEgyptMap : GameEvent
	{
		public override void Begin()
		{
			var cells = GC.Egypt.Cells.Values.Where(x => x.IsExplored && x.WorkersCount == 0).ToArray();
            GC.PopulationLimit += cells.Length;
            GC.Population += cells.Length;
            for (var i = 0; i < cells.Length; i++)
				cells[i].AddWorker();
		}
	}
}
