/*
 * Random positive event that makes the current wonder's construction task two steps shorter.
 * CanWeStart locates the quest's wonder and its progress cell the same way the bad-omen event
 * does, but it requires enough remaining work that the cut cannot finish the task. Begin lowers
 * Complexity, moves the camera, queues a positive sound and opens a green-marked dialog.
 */
using Events;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace Events
{
	public class RandomWonderGoodOmen : GameEvent
	{
		private string _targetCellId;
		private string _targetWonderId;
		/// <summary>
		/// Steps removed from Complexity; the start check and the dialog use the same value.
		/// </summary>
		private int _extraDuration = 2;
		
		public RandomWonderGoodOmen()
			: base() {}

		/// <summary>
		/// Backed by _targetCellId; the cell is fetched from GC on every read.
		/// </summary>
		[JsonIgnore]
		private CellContext _targetCell
		{
			get
			{
				return GC.GetCell(this._targetCellId);
			}
			set
			{
				this._targetCellId = (value != null ? value.ID : null);
			}
		}
		
		public override bool CanWeStart()
		{
			string questId = Global.InProgressWonderQuestId;
			if (string.IsNullOrEmpty(questId))
				return false;
			WonderQuest quest = GC.Events[questId] as WonderQuest;
			if (quest == null)
				return false;

			_targetWonderId = quest.CurrentWonder.Id;
			// City cells are checked first, then Egypt cells.
			_targetCell = GC.City.Cells.Values.FirstOrDefault(x => x.FindTask("task_wonder_progress_name") != null && (x.FindTask("task_wonder_progress_name") as CellTaskContext).TargetImprovementId == _targetWonderId);
			if (_targetCell == null)
			{
				_targetCell = GC.Egypt.Cells.Values.FirstOrDefault(x => x.FindTask("task_wonder_progress_name") != null && (x.FindTask("task_wonder_progress_name") as CellTaskContext).TargetImprovementId == _targetWonderId);
			}
			// For this quest type, the quest's current task cell is used instead.
			if (quest is ForthDynastyPyramids && (quest as ForthDynastyPyramids).CurrentTaskCell != this._targetCellId)
			{
				_targetCellId = (quest as ForthDynastyPyramids).CurrentTaskCell;
			}
			if (_targetCell == null)
				return false;
			
			CellTaskContext currentTask = _targetCell.FindTask("task_wonder_progress_name") as CellTaskContext;
			// At least _extraDuration + 1 = 3 steps must remain. For example, Complexity 10 with
			// Progress 7 passes and is left with 1 step after Begin.
			if (currentTask == null || currentTask.Complexity - currentTask.Progress < _extraDuration + 1)
				return false;
			
			return true;
		}
		
		public override void Begin()
		{
			CellTaskContext currentTask = _targetCell.FindTask("task_wonder_progress_name") as CellTaskContext;
			// Subtracts the same 2 that CanWeStart reserved, so Complexity stays above Progress.
			currentTask.Complexity-= _extraDuration;
			
			// Move camera
			UI.MoveCameraTo(_targetCell, 1f, null);
			
			UI.AddEffect(this, "icon_pyramids", "menu_green", "ShowDialog", LM.Get("random_event_wonder_good_omen_title"), null);
			PlaySoundInQueue(EventSoundType.Positive, true);
			ShowDialog();
		}
		
		public void ShowDialog()
		{
			UI.CreateDialog(this, LM.Get("random_event_wonder_good_omen_title"), LM.Get("random_event_wonder_good_omen_text", LM.Get("wonder_title_" + _targetWonderId), _extraDuration), "build_happy", "top");
			UI.AddButton(LM.Get("button_move_text"), LM.Get("find_wonder_tooltip"), () =>
			{
				UI.MoveCameraTo(_targetCell, 1.5f);
			}, true, false);
			UI.AddCloseButton();
			UI.ShowDialog(false);
		}
		
		public override bool IsEnded()
		{
			// Finished once the progress task is gone or a task keyed by the wonder id exists on
			// the cell.
			return _targetCell.FindTask("task_wonder_progress_name") == null || _targetCell.FindTask(_targetWonderId) != null;
		}
	}
}
