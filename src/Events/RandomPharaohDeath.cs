/*
 * Cuts short a pyramid-type wonder that still has work left. Begin deducts authority, completes
 * the wonder at its current progress fraction, cancels its build tasks and marks it incomplete.
 * The completion effect runs through the UI queue, with silent building mode switched on before it
 * and switched off after it. CanWeStart fills the target fields that Begin and the dialog use, so
 * it must run first.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

namespace Events
{
	public class RandomPharaohDeath : GameEvent
	{
		public override bool CanWeStart()
		{
			string id = Global.InProgressWonderQuestId;
			if (string.IsNullOrEmpty(id))
			{
				return false;
			}
			var quest = GC.Events[id] as WonderQuest;
			if (quest == null)
			{
				return false;
			}
			if (quest.Duration < 2)
			{
				return false;
			}
			_targetWonderId = quest.CurrentWonder.Id;
			// The wonder with id Tomb_Pepi_2 never triggers this event.
			if (_targetWonderId == "Tomb_Pepi_2")
			{
				return false;
			}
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
			if (task == null || task.Complexity - task.Progress < 2)
			{
				return false;
			}
			// Only wonders built with the pyramid-building ability qualify, after all the other
			// checks have passed.
			return quest.CurrentWonder.AbilityId == "ability_build_wonder_pyramids";
		}

		private int _maatPenalty = 5;
		private string _targetCellId;
		private string _targetWonderId;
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

		public override void Begin()
		{
			// _maatPenalty is taken from the authority resource, and the dialog text shows the
			// same amount.
			GC.ResourcesContext["authority"].Count -= _maatPenalty;

			UI.MoveCameraTo(_targetCell, 1.0f);

			var task = _targetCell.FindTask(WonderInProgressTaskTemplate.TaskName);
			var quest = (WonderQuest)GC.Events[Global.InProgressWonderQuestId];
			var wonder = quest.CurrentWonder;
			Global.SilentBuildingMode = true;
			// The effect receives the fraction already built; for example, Progress 30 of
			// Complexity 120 gives 0.25. The float casts keep the division from truncating if the
			// values are integers.
			var effect = new CompleteWonderEffect(wonder, (float)task.Progress / (float)task.Complexity);
			effect.Initialize(new EffectParameters
				{
					Source = new CellSource
					{
						Cell = _targetCell
					}
				});
			// Resolve is only queued here, while the task cancellations below run at once.
			UI.ExecuteInQueue(() =>
				{
					effect.Resolve();
				});

			// cancel tasks
			_targetCell.CancelTask(_targetCell.FindTask(CreateWonderTaskTemplate.TaskName), false, true);
			_targetCell.CancelTask(task, false, true);
			wonder.Incompleted = true;
			// complete quest base
			quest.CompleteCurrentWonderBase(new CellSource{Cell = _targetCell});

			// count completed sneferu houses
			if(wonder.Id.StartsWith("Sneferu_House_"))
				((PyramidsAgeTrial)GameContext.Current.Events["PyramidsAgeTrial"]).SneferuCompletedCount++;
			
			// Like the Sneferu house count above, this PyramidsAgeTrial counter is raised even
			// though the wonder was aborted.
			if(quest.ID == "ForthDynastyPyramids")
				((PyramidsAgeTrial)GameContext.Current.Events["PyramidsAgeTrial"]).PyramidCompletedCount++;

			string icon = GameContext.Current.AbilityAssets[wonder.AbilityId].IconId;

			// The notification names MoveToTarget, which brings the camera back to the site.
			UI.AddNotification(this, icon, "menu_red", "MoveToTarget", LM.Get("wonder_aborted_notification", LM.Get("wonder_title_" + _targetWonderId)), true);

			// Queued after Resolve, so silent building mode is switched off only after the queued
			// completion has run.
			UI.ExecuteInQueue(() =>
				{
					Global.SilentBuildingMode = false;
				});

			PlaySoundInQueue(EventSoundType.Negative, true);
			ShowDialog ();
		}

		public void MoveToTarget()
		{
			UI.MoveCameraTo(_targetCell, 1.5f);
		}

		public void ShowDialog()
		{
			UI.ShowDialog (
				LM.Get("random_event_pharaoh_death_title"),
				LM.Get("random_event_pharaoh_death_text", _maatPenalty, LM.Get("wonder_title_" + _targetWonderId)),
				"priests_funeral", "top", null);
		}
	}
}
