/*
 * Replays completed sandbox wonders one at a time. CanWeStart pops the newest record from the
 * globals list. Begin resolves that wonder's completion effect on its cell and, if the wonder is a
 * tomb or a Sneferu tomb, queues a build task for the next entry of the matching table. The
 * per-table counters in globals decide which entry comes next.
 */
using Events;

namespace Events
{
	public class SandboxOnWonderCompleted : GameEvent
	{
		CompletedWonder _completedWonder;

		public SandboxOnWonderCompleted()
			: base() { }

		public override bool CanWeStart()
		{
			Globals globals = GC.GetEvent<Globals>();
			// Each successful call removes the last record, so records are handled newest first
			// and an empty list stops the event.
			if (globals.Sandbox_CompletedWonders.Count == 0)
				return false;
			int index = globals.Sandbox_CompletedWonders.Count - 1;
			_completedWonder = globals.Sandbox_CompletedWonders[index];
			globals.Sandbox_CompletedWonders.RemoveAt(index);
			return true;
		}

		public override void Begin()
		{
			// Delayed wonder effect
			Wonder wonder = Model.GetByID(new System.Guid(_completedWonder.WonderModelId)) as Wonder;
			// The effect is given the wonder's cell as its source, then resolved through the UI
			// queue.
			CompleteWonderEffect effect = new CompleteWonderEffect(wonder, 1f);
			CellContext cell = GC.FindCell(_completedWonder.CellId);
			effect.Initialize(new EffectParameters { Source = new CellSource { Cell = cell } });
			UI.ExecuteInQueue(() =>
			{
				effect.Resolve();
			});
			Globals globals = GameContext.Current.GetEvent<Globals>();
			string nextPyramid = string.Empty;
			string nextCellId = string.Empty;
			int index = -1;
			string[,] idToCellId = null;
			// A tomb and a Sneferu tomb each advance their own counter. Each table row holds the
			// wonder id in column 0 and the cell id in column 1.
			int pyramidIndex = Global.FindTombIndex(wonder.Id);
			if (pyramidIndex != -1)
			{
				globals.Sandbox_LastTombIndex++;
				index = globals.Sandbox_LastTombIndex;
				idToCellId = Global.TombsIdToCellId;
			}
			else
			{
				pyramidIndex = Global.FindSneferuTombIndex(wonder.Id);
				if (pyramidIndex != -1)
				{
					globals.Sandbox_LastSneferuTombIndex++;
					index = globals.Sandbox_LastSneferuTombIndex;
					idToCellId = Global.SneferuIdToCellId;
				}
			}
			// The counter is increased even when it has run past the table's last row; then no
			// task is queued.
			if (index != -1 && index < idToCellId.GetLength(0))
			{
				nextPyramid = idToCellId[index, 0];
				nextCellId = idToCellId[index, 1];
				UI.ExecuteInQueue(() =>
				{
					CreatePyramidTask(nextPyramid, nextCellId);
				});
			}
		}
		
		private void CreatePyramidTask(string pyramidId, string targetCellId)
		{
			GameContext GC = GameContext.Current;
			CellContext targetCell = GC.FindCell(targetCellId);
			// Move camera
			UI.MoveCameraTo(targetCell, 1f, null);
			
			// Builds a create-wonder task on the target cell.
			Wonder userWonder = GC.GetUserWonder(pyramidId);
			// Create wonder task
			CreateWonderTaskTemplate template = new CreateWonderTaskTemplate(userWonder);
			TaskTemplate.CreateTaskFrom<CreateWonderTaskTemplate>(template, targetCell, task =>
			{
				// The task is hidden, deactivated and faded in with a sound only on an explored
				// cell; otherwise the callback leaves it as created.
				if (targetCell.IsExplored)
				{
					task.Visible = false;
					task.Activated = false;
					PlaySoundInQueue(EventSoundType.TaskPositive, true);
					UI.FadeInTaskIcon(targetCell, task);
				}
			}, false);
		}

	}
}
