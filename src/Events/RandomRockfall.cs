/*
 * Random negative event tied to the wonder quest in progress. CanWeStart finds the quest, locates
 * the cell with its progress task and builds the cost text. Begin applies a cost modifier and
 * shows a dialog, and End removes the same modifier. CanWeStart must succeed first, because Begin
 * and ShowDialog rely on the ids and text it fills.
 */
using Events;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Events
{
	public class RandomRockfall : GameEvent
	{
		private string _targetCellId;
		private string _targetWonderId;
		private string _costText;
		/// <summary>
		/// Percentage of the wonder cost. Begin and End both pass -30 to the global modifier, so
		/// they stay paired.
		/// </summary>
		private float _costModifier = 30;

		public RandomRockfall()
			: base() {}

		/// <summary>
		/// Only _targetCellId is stored; the cell is looked up through GC on every read, and
		/// assigning null clears the id.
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
			if (quest == null || quest.Duration < 2)
				return false;

			_targetWonderId = quest.CurrentWonder.Id;
			// The city cells are searched first, then the Egypt cells, for a progress task aimed
			// at the current wonder.
			_targetCell = GC.City.Cells.Values.FirstOrDefault(x => x.FindTask("task_wonder_progress_name") != null && (x.FindTask("task_wonder_progress_name") as CellTaskContext).TargetImprovementId == _targetWonderId);
			if (_targetCell == null)
			{
				_targetCell = GC.Egypt.Cells.Values.FirstOrDefault(x => x.FindTask("task_wonder_progress_name") != null && (x.FindTask("task_wonder_progress_name") as CellTaskContext).TargetImprovementId == _targetWonderId);
			}
			// For this quest type, the quest's own task cell overrides the search result.
			if (quest is ForthDynastyPyramids && (quest as ForthDynastyPyramids).CurrentTaskCell != this._targetCellId)
			{
				_targetCellId = (quest as ForthDynastyPyramids).CurrentTaskCell;
			}
			if (_targetCell == null)
				return false;

			CellTaskContext currentTask = _targetCell.FindTask("task_wonder_progress_name") as CellTaskContext;
			// At least two steps must remain; for example, Complexity 10 with Progress 9 leaves 1,
			// so the event does not start.
			if (currentTask == null || currentTask.Complexity - currentTask.Progress < 2)
				return false;

			List<ResourceAmount> cost = quest.CurrentWonder.GetCost();
			// Example: a single cost of 50 gives 50 * 30 * 0.01 = 15, shown as "15". With two or
			// more entries, only the first two are listed.
			_costText = cost.Count == 1 ? LM.Get("improvement_bonus_one", new object[] {
				(cost[0].Amount * _costModifier * 0.01f).ToString("0.#"),
				Consts.Resource.ResourceToIcon[cost[0].ResourceId]
			}) : LM.Get("improvement_bonus_two", new object[] {
				(cost[0].Amount * _costModifier * 0.01f).ToString("0.#"),
				Consts.Resource.ResourceToIcon[cost[0].ResourceId],
				(cost[1].Amount * _costModifier * 0.01f).ToString("0.#"),
				Consts.Resource.ResourceToIcon[cost[1].ResourceId]
			});

			return true;
		}

		public override void Begin()
		{
			Global.AddWonderDiscountModifier(-1 * _costModifier);
			CellTaskContext currentTask = _targetCell.FindTask("task_wonder_progress_name") as CellTaskContext;
			// Productivity is recomputed after the modifier is added so the running task picks it
			// up.
			currentTask.UpdateProductivity(_targetCell.WorkersCount);

			// Move camera
			UI.MoveCameraTo(_targetCell, 1f, null);

			UI.AddEffect(this, "icon_pyramids", "menu_red", "ShowDialog", LM.Get("random_event_rockfall_title"), null);
			PlaySoundInQueue(EventSoundType.Negative, true);
			ShowDialog();
		}

		public void ShowDialog()
		{
			UI.CreateDialog(this, LM.Get("random_event_rockfall_title"), LM.Get("random_event_rockfall_text", LM.Get("wonder_title_" + _targetWonderId), _costText), "build_flee", "top");
			UI.AddButton(LM.Get("button_move_text"), LM.Get("find_wonder_tooltip"), () =>
			{
				UI.MoveCameraTo(_targetCell, 1.5f);
			}, true, false);
			UI.AddCloseButton();
			UI.ShowDialog(false);
		}

		public override bool IsEnded()
		{
			// The event ends once the cell has no progress task, or once it holds a task keyed by
			// the wonder id.
			return _targetCell.FindTask("task_wonder_progress_name") == null || _targetCell.FindTask(_targetWonderId) != null;
		}

		public override void End()
		{
			Global.RemoveWonderDiscountModifier(-1 * _costModifier);
		}
	}
}
