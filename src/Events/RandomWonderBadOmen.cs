/*
 * Random negative event that makes the current wonder's construction task two steps longer.
 * CanWeStart finds the quest's wonder and the cell whose progress task targets it, and it fills
 * the ids that the later calls need. Begin raises the task's Complexity, moves the camera and
 * shows a dialog. There is no End override, so the added steps stay after the event ends.
 */
using Events;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace Events
{
	public class RandomWonderBadOmen : GameEvent
	{
		private string _targetCellId;
		private string _targetWonderId;
		/// <summary>
		/// Number of steps added to the task's Complexity and shown in the dialog text.
		/// </summary>
		private int _extraDuration = 2;

		public RandomWonderBadOmen()
			: base() {}

		/// <summary>
		/// The cell is resolved from _targetCellId on each access, and setting null clears the id.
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
			if (quest == null || Duration < 2)
				return false;
			
			_targetWonderId = quest.CurrentWonder.Id;
			// The city map is searched before the Egypt map.
			_targetCell = GC.City.Cells.Values.FirstOrDefault(x => x.FindTask("task_wonder_progress_name") != null && (x.FindTask("task_wonder_progress_name") as CellTaskContext).TargetImprovementId == _targetWonderId);
			if (_targetCell == null)
			{
				_targetCell = GC.Egypt.Cells.Values.FirstOrDefault(x => x.FindTask("task_wonder_progress_name") != null && (x.FindTask("task_wonder_progress_name") as CellTaskContext).TargetImprovementId == _targetWonderId);
			}
			// For this quest type, the quest's reported task cell replaces the found one.
			if (quest is ForthDynastyPyramids && (quest as ForthDynastyPyramids).CurrentTaskCell != this._targetCellId)
			{
				_targetCellId = (quest as ForthDynastyPyramids).CurrentTaskCell;
			}
			if (_targetCell == null)
				return false;

			CellTaskContext currentTask = _targetCell.FindTask("task_wonder_progress_name") as CellTaskContext;
			// At least two steps must remain unfinished; for example, Complexity 8 with Progress 7
			// is rejected.
			if (currentTask == null || currentTask.Complexity - currentTask.Progress < 2)
				return false;

			return true;
		}
		
		public override void Begin()
		{
			CellTaskContext currentTask = _targetCell.FindTask("task_wonder_progress_name") as CellTaskContext;
			// Example: Complexity 10 becomes 12, so two more progress steps are needed.
			currentTask.Complexity += _extraDuration;
			
			// Move camera
			UI.MoveCameraTo(_targetCell, 1f, null);
			
			UI.AddEffect(this, "icon_pyramids", "menu_red", "ShowDialog", LM.Get("random_event_wonder_bad_omen_title"), null);
			PlaySoundInQueue(EventSoundType.Negative, true);
			ShowDialog();
		}
		
		public void ShowDialog()
		{
			UI.CreateDialog(this, LM.Get("random_event_wonder_bad_omen_title"), LM.Get("random_event_wonder_bad_omen_text", LM.Get("wonder_title_" + _targetWonderId), _extraDuration), "build_flee", "top");
			UI.AddButton(LM.Get("button_move_text"), LM.Get("find_wonder_tooltip"), () =>
			{
				UI.MoveCameraTo(_targetCell, 1.5f);
			}, true, false);
			UI.AddCloseButton();
			UI.ShowDialog(false);
		}
		
		public override bool IsEnded()
		{
			// True when the progress task is gone or a task keyed by the wonder id has appeared on
			// the cell.
			return _targetCell.FindTask("task_wonder_progress_name") == null || _targetCell.FindTask(_targetWonderId) != null;
		}	
	}
}
