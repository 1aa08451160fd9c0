/*
 * Explores every Egypt-map cell at once: it makes each visible, cancels its exploration task,
 * recomputes productivity and notifies views.
 */
namespace Events
{
	public class ExploreAllEgyptCheat : GameEvent
	{
		public override void Begin()
		{
			foreach (var cell in GC.Egypt.Cells.Values)
			{
				cell.IsExplored = true;
				cell.IsVisible = true;
				cell.CancelTask(cell.FindTask("task_explore"));
				cell.UpdateProductivity();
				cell.NotifySubscribers();
			}
		}
	}
}
