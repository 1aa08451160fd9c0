/*
 * Raises the bonus of the wonder currently being built by twenty percent until its construction
 * ends. CanWeStart finds the cell holding the wonder's progress task and formats the extra bonus
 * as text, and Begin and ShowDialog depend on both. End removes the same modifier that Begin
 * added.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

namespace Events
{
	public class RandomNewApproach : GameEvent
	{
		private string _targetCellId;
		private string _targetWonderId;
		private string _costText;
		/// <summary>
		/// The percentage added to the wonder's bonus; for example, a bonus amount of 25 is shown
		/// as 25 * 20 * 0.01 = 5.
		/// </summary>
		private float _costModifier = 20f; // %

		/// <summary>
		/// Only the cell id holds state; the cell itself is looked up by id each time it is read.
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
			// ForthDynastyPyramids supplies its own CurrentTaskCell, which replaces the cell found
			// by the search.
			if (quest is ForthDynastyPyramids && ((ForthDynastyPyramids)quest).CurrentTaskCell != _targetCellId)
			{
				_targetCellId = ((ForthDynastyPyramids)quest).CurrentTaskCell;
			}
			if (_targetCell == null)
			{
				return false;
			}
			var task = _targetCell.FindTask("task_wonder_progress_name");
			// Requires at least two units of unfinished complexity.
			if (task == null || task.Complexity - task.Progress < 2)
			{
				return false;
			}

			var bonus = quest.CurrentWonder.GetBonus();
			// ToString("0.#") shows at most one decimal, so an amount of 12.5 stays 12.5 while
			// 12.0 is shown as 12.
			_costText = bonus.Count == 1 ? 
				LM.Get("improvement_bonus_one", (bonus[0].Amount * _costModifier * 0.01f).ToString("0.#"), Consts.Resource.ResourceToIcon[bonus[0].ResourceId]) : 
				LM.Get("improvement_bonus_two", (bonus[0].Amount * _costModifier * 0.01f).ToString("0.#"), Consts.Resource.ResourceToIcon[bonus[0].ResourceId], (bonus[1].Amount * _costModifier * 0.01f).ToString("0.#"), Consts.Resource.ResourceToIcon[bonus[1].ResourceId]);

			return true;
		}

		public override void Begin()
		{
			Global.AddWonderBonusModifier(_costModifier);

			var task = _targetCell.FindTask("task_wonder_progress_name");
			task.UpdateProductivity(_targetCell.WorkersCount);

			UI.MoveCameraTo(_targetCell, 1.0f);

			UI.AddEffect(this, "icon_pyramids", "menu_green", "ShowDialog", LM.Get ("random_event_new_approach_title"));
			PlaySoundInQueue(EventSoundType.Positive, true);
			ShowDialog();
		}

		public void ShowDialog()
		{
			UI.CreateDialog (this,
				LM.Get("random_event_new_approach_title"),
				LM.Get("random_event_new_approach_text", LM.Get("wonder_title_" + _targetWonderId), _costText),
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
			// Ends when the progress task is gone from the cell or a task with the wonder's id
			// appears there.
			return _targetCell.FindTask("task_wonder_progress_name") == null || _targetCell.FindTask(_targetWonderId) != null;
		}

		public override void End()
		{
			Global.RemoveWonderBonusModifier(_costModifier);
		}
	}
}
