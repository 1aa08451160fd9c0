/*
 * Lowers the bonus of the wonder currently being built by ten percent until its construction ends.
 * CanWeStart finds the cell holding the wonder's progress task and builds the cost text, and Begin
 * relies on both, so CanWeStart must run first. End removes exactly the modifier that Begin added.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

namespace Events
{
	public class RandomFlowage : GameEvent
	{
		private string _targetCellId;
		private string _targetWonderId;
		private string _costText;
		/// <summary>
		/// The percentage of the wonder's bonus that is lost; for example, a bonus amount of 50 is
		/// shown in the text as 50 * 10 * 0.01 = 5.
		/// </summary>
		private float _costModifier = 10f; // %

		/// <summary>
		/// Only the cell id holds state: each read looks the cell up by that id, and each write
		/// stores only the id.
		/// </summary>
		[JsonIgnore]
		private CellContext _targetCell
		{
			get
			{
				return GC.GetCell(_targetCellId);
			}
			set
			{
				_targetCellId = value == null ? null : value.ID;
			}
		}

		public override bool CanWeStart()
		{
			string id = Global.InProgressWonderQuestId;
			if (string.IsNullOrEmpty(id))
			{
				return false;
			}
			var quest = GC.Events[id] as WonderQuest;
			if (quest == null || quest.Duration < 2)
			{
				return false;
			}
			_targetWonderId = quest.CurrentWonder.Id;
			_targetCell = GC.City.Cells.Values.FirstOrDefault(x => x.FindTask("task_wonder_progress_name") != null && x.FindTask("task_wonder_progress_name").TargetImprovementId == _targetWonderId);
			if (_targetCell == null)
			{
				_targetCell = GC.Egypt.Cells.Values.FirstOrDefault(x => x.FindTask("task_wonder_progress_name") != null && x.FindTask("task_wonder_progress_name").TargetImprovementId == _targetWonderId);
			}
			// For ForthDynastyPyramids, the quest's own CurrentTaskCell replaces the cell found by
			// the search.
			if (quest is ForthDynastyPyramids && ((ForthDynastyPyramids)quest).CurrentTaskCell != _targetCellId)
			{
				_targetCellId = ((ForthDynastyPyramids)quest).CurrentTaskCell;
			}
			if (_targetCell == null)
			{
				return false;
			}
			var task = _targetCell.FindTask("task_wonder_progress_name");
			// Requires at least two units of unfinished complexity on the progress task.
			if (task == null || task.Complexity - task.Progress < 2)
			{
				return false;
			}

			var cost = quest.CurrentWonder.GetBonus();
			_costText = cost.Count == 1 ? 
				LM.Get("improvement_cost_one", (cost[0].Amount * _costModifier * 0.01f).ToString("0.#"), Consts.Resource.ResourceToIcon[cost[0].ResourceId]) : 
				LM.Get("improvement_cost_two", (cost[0].Amount * _costModifier * 0.01f).ToString("0.#"), Consts.Resource.ResourceToIcon[cost[0].ResourceId], (cost[1].Amount * _costModifier * 0.01f).ToString("0.#"), Consts.Resource.ResourceToIcon[cost[1].ResourceId]);

			return true;
		}

		public override void Begin()
		{
			Global.AddWonderBonusModifier(-1 * _costModifier);

			var task = _targetCell.FindTask("task_wonder_progress_name");
			task.UpdateProductivity(_targetCell.WorkersCount);

			UI.MoveCameraTo(_targetCell, 1.0f);

			UI.AddEffect(this, "icon_pyramids", "menu_red", "ShowDialog", LM.Get ("random_event_flowage_title"));
			PlaySoundInQueue(EventSoundType.Negative, true);
			ShowDialog();
		}

		public void ShowDialog()
		{
			UI.CreateDialog (this,
				LM.Get("random_event_flowage_title"),
				LM.Get("random_event_flowage_text", LM.Get("wonder_title_" + _targetWonderId), _costText),
				"build_flee", "top", string.Empty);

			UI.AddButton (LM.Get("button_move_text"), LM.Get("find_wonder_tooltip"), () =>
			{
				UI.MoveCameraTo(_targetCell, 1.5f);
			});

			UI.AddCloseButton();
			UI.ShowDialog();
		}

		/// <summary>
		/// Ends once the progress task has left the cell, or once a task with the wonder's own id
		/// is found there.
		/// </summary>
		public override bool IsEnded()
		{
			return _targetCell.FindTask("task_wonder_progress_name") == null || _targetCell.FindTask(_targetWonderId) != null;
		}

		public override void End()
		{
			Global.RemoveWonderBonusModifier(-1 * _costModifier);
		}
	}
}
