/*
 * Gives a thirty percent discount on the cost of the wonder currently being built, for as long as
 * its construction runs. CanWeStart finds the cell holding the wonder's progress task, following
 * CurrentTaskCell for ForthDynastyPyramids, and prepares the discount text. Begin uses that cell,
 * so CanWeStart must run first. End removes the same discount that Begin added.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

namespace Events
{
	public class RandomGoodPlan : GameEvent
	{
		private string _targetCellId;
		private string _targetWonderId;
		private string _costText;
		/// <summary>
		/// The percentage of the cost saved; for example, a cost amount of 40 is shown as 40 * 30 *
		/// 0.01 = 12.
		/// </summary>
		private float _costModifier = 30f; // %

		/// <summary>
		/// Only the cell id holds state: the property resolves the cell on every read and stores
		/// just its id on write.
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

		/// <summary>
		/// Flags this event as a favourable one.
		/// </summary>
		public override bool Good()
		{
			return true;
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
			if (quest is ForthDynastyPyramids && ((ForthDynastyPyramids)quest).CurrentTaskCell != _targetCellId)
			{
				_targetCellId = ((ForthDynastyPyramids)quest).CurrentTaskCell;
			}
			if (_targetCell == null)
			{
				return false;
			}
			var task = _targetCell.FindTask("task_wonder_progress_name");
			// Requires at least two units of unfinished complexity left on the task.
			if (task == null || task.Complexity - task.Progress < 2)
			{
				return false;
			}

			var cost = quest.CurrentWonder.GetCost();
			_costText = cost.Count == 1 ? 
				LM.Get("improvement_cost_one", (cost[0].Amount * _costModifier * 0.01f).ToString("0.#"), Consts.Resource.ResourceToIcon[cost[0].ResourceId]) : 
				LM.Get("improvement_cost_two", (cost[0].Amount * _costModifier * 0.01f).ToString("0.#"), Consts.Resource.ResourceToIcon[cost[0].ResourceId], (cost[1].Amount * _costModifier * 0.01f).ToString("0.#"), Consts.Resource.ResourceToIcon[cost[1].ResourceId]);

			return true;
		}

		public override void Begin()
		{
			Global.AddWonderDiscountModifier(_costModifier);

			var task = _targetCell.FindTask("task_wonder_progress_name");
			// Recomputes the task's productivity right after the modifier changes, using the
			// cell's current worker count.
			task.UpdateProductivity(_targetCell.WorkersCount);

			UI.MoveCameraTo(_targetCell, 1.0f);

			UI.AddEffect(this, "icon_pyramids", "menu_green", "ShowDialog", LM.Get ("random_event_good_plan_title"));
			PlaySoundInQueue(EventSoundType.Positive, true);
			ShowDialog();
		}

		public void ShowDialog()
		{
			UI.CreateDialog (this,
				LM.Get("random_event_good_plan_title"),
				LM.Get("random_event_good_plan_text", LM.Get("wonder_title_" + _targetWonderId), _costText),
				"pyramids_building", "top", string.Empty);

			UI.AddButton (LM.Get("button_move_text"), LM.Get("find_wonder_tooltip"), () =>
			{
				UI.MoveCameraTo(_targetCell, 1.5f);
			});

			UI.AddCloseButton();
			UI.ShowDialog();
		}

		public override bool IsEnded()
		{
			// Also ends when the stored cell id no longer resolves to a cell.
			return _targetCell == null || _targetCell.FindTask("task_wonder_progress_name") == null || _targetCell.FindTask(_targetWonderId) != null;
		}

		public override void End()
		{
			Global.RemoveWonderDiscountModifier(_costModifier);
		}
	}
}
