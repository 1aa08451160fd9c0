/*
 * Runs a two-turn hardship event in which the player may give up food, people or production for a
 * fixed authority reward, or lose culture when the event ends without help. Begin rolls one of
 * five variants and fills in the amount and localized texts. It then places a hidden task on a
 * random explored target cell and queues RunDialog, which adds a reopenable effect and starts a
 * coroutine that shows the dialog. The dialog's Help button calls Help, which pays the cost, sets
 * _helped and ends the event. End applies the penalty only while _helped is still false, and
 * cancels the cell task whenever one was placed.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Collections;

namespace Events
{
    public class RandomHardTime : GameEvent
    {
		/// <summary>
		/// Authority added by Help, and also passed into the result and tooltip texts so the shown
		/// reward matches the one paid.
		/// </summary>
		int _maatReward = 5;
        
		string[] _targets = { "ED01", "ED02", "ED04", "ED05", "ED06", "ED07", "ED08", "ED09", "ED10" };

		string _resourceName;
		int _resourceAmount;
		string _eventType;
		string _resultType;
		string _buttonTooltip;
		string _headerName;
		bool _helped;
		string _targetCellId;

		public RandomHardTime() { }

        public override void Begin()
        {
			Duration = 2;
			_helped = false;
			_headerName = LM.Get("random_hardtime_title");

			// The five branches handle the values 1 to 5, and a value outside them leaves the
			// amount, resource and texts unset. Variants 2 and 3 differ only in the event text
			// key, as do variants 4 and 5.
			var random = Global.Random(1, 6);
			if (random == 1)
			{
				// The amount is Global.Random(10, 21) percent of GC.WorkerFoodCost, rounded up: a
				// roll of 13 with a cost of 25 gives 3.25, so 4.
				_resourceAmount = Mathf.CeilToInt(0.01f * Global.Random(10, 21) * GC.WorkerFoodCost);
				_resourceName = "food";
				_eventType = "random_hardtime_eventtype1";
				_resultType = LM.Get("random_hardtime_result1", _resourceAmount, _maatReward);
				_buttonTooltip = LM.Get("random_hardtime_button_tooltip1", _resourceAmount, _maatReward);
			}

			if (random == 2)
			{
				_resourceAmount = Global.Random(1, 3);
				_resourceName = "people";
				_eventType = "random_hardtime_eventtype2";
				_resultType = LM.Get("random_hardtime_result2", _resourceAmount, _maatReward);
				_buttonTooltip = LM.Get("random_hardtime_button_tooltip2", _resourceAmount, _maatReward);
			}

			if (random == 3)
			{
				_resourceAmount = Global.Random(1, 3);
				_resourceName = "people";
				_eventType = "random_hardtime_eventtype3";
				_resultType = LM.Get("random_hardtime_result2", _resourceAmount, _maatReward);
				_buttonTooltip = LM.Get("random_hardtime_button_tooltip2", _resourceAmount, _maatReward);
			}

			if (random == 4)
			{
				// The production amount uses the same WorkerFoodCost-based formula as the food
				// amount.
				_resourceAmount = Mathf.CeilToInt(0.01f * Global.Random(10, 21) * GC.WorkerFoodCost);
				_resourceName = "production";
				_eventType = "random_hardtime_eventtype4";
				_resultType = LM.Get("random_hardtime_result3", _resourceAmount, _maatReward);
				_buttonTooltip = LM.Get("random_hardtime_button_tooltip3", _resourceAmount, _maatReward);
			}

			if (random == 5)
			{
				_resourceAmount = Mathf.CeilToInt(0.01f * Global.Random(10, 21) * GC.WorkerFoodCost);
				_resourceName = "production";
				_eventType = "random_hardtime_eventtype5";
				_resultType = LM.Get("random_hardtime_result3", _resourceAmount, _maatReward);
				_buttonTooltip = LM.Get("random_hardtime_button_tooltip3", _resourceAmount, _maatReward);
			}

			CellContext cell = null;
			_targetCellId = null;

            // Only explored target cells qualify. With none, there is no camera move and no task,
            // and _targetCellId stays null, which End uses to skip task cancellation.
            var cells = _targets.Select(x => GC.FindCell(x)).Where(x => x.IsExplored).ToArray();
            if (cells.Length > 0)
            {
                cell = cells.RandomElement();
				_targetCellId = cell.ID;
			}

            if (cell != null)
            {
				// draw camera
                UI.MoveCameraTo(cell);
				
                TaskTemplate.CreateTaskFrom<HardTimeTaskTemplate>(cell, (cellTask) =>
				{
					// The task starts hidden and inactive, and its icon is faded in after the
					// negative sound is queued.
					cellTask.Visible = false;
					cellTask.Activated = false;
					
                    PlaySoundInQueue(EventSoundType.TaskNegative);
                    UI.FadeInTaskIcon(cell, cellTask);
				});
            }

			// Called by name through the UI queue, so the dialog follows the camera move and task
			// icon queued above.
			UI.ExecuteInQueue("RunDialog");
        }

        public void RunDialog()
        {
            // The effect's "ShowDialog" callback lets the player reopen the dialog after closing
            // it.
            UI.AddEffect(this, "icon_pyramids", "menu_red", "ShowDialog", LM.Get("random_hardtime_tooltip"));

            UI.ExecuteInQueue(() =>
            {
                // Run waits half a second before playing the sound and opening the dialog.
                CoroutineHelper.Instance.StartCoroutine(Run());
            });
        }

        IEnumerator Run()
        {
            yield return new WaitForSeconds(0.5f);

			// negative sound
            PlaySoundInQueue(EventSoundType.Negative);
            ShowDialog();

            yield return null;
        }

        public override void Step()
        {
            Duration--;
        }

        public override void End()
        {
			// The penalty is charged to the "culture" resource. It uses the same rounded-up share
			// of WorkerFoodCost, but rolled afresh here, so it can differ from the help amount.
			if (!_helped)
			{
				int foodCost = Mathf.CeilToInt(0.01f * Global.Random(10, 21) * GC.WorkerFoodCost);

                GC.ResourcesContext["culture"].Count -= foodCost;
                PlaySoundInQueue(EventSoundType.Popup);
                UI.ShowDialog(_headerName, LM.Get("random_hardtime_result4", foodCost), "courier_egypt");
            }

            // remove task
            if (_targetCellId != null)
			{
				// Looks the cell up again by its stored ID and cancels the HardTimeTaskTemplate
				// task placed in Begin.
				var cell = GC.FindCell(_targetCellId);
				cell.CancelTask(cell.FindTask(HardTimeTaskTemplate.TaskName));
			}
		}

        public void Help()
        {
			// People are taken from GC.Population, and every other resource name indexes
			// GC.ResourcesContext.
			if (_resourceName == "people")
				GC.Population -= _resourceAmount;
			else
				GC.ResourcesContext[_resourceName].Count -= _resourceAmount;

			GC.ResourcesContext["authority"].Count += _maatReward;

			// Duration is set to 0 and _helped to true before DoEnd. End reads _helped, so the
			// culture penalty is skipped after help.
			Duration = 0;

			_helped = true;

			// Removing the effect stops the dialog from being reopened once help is given.
			UI.DeleteEffect(this);
            PlaySoundInQueue(EventSoundType.Popup);
            UI.ShowDialog(_headerName, _resultType, "courier_egypt");

            DoEnd();
        }

        public void ShowDialog()
        {
            UI.CreateDialog(this, _headerName, LM.Get(_eventType, Duration), "courier_egypt", "top");
            // The lock predicate disables Help when the player can't pay. For people it locks at a
            // population equal to or below the amount, so population 2 with amount 2 is locked.
            // For resources it locks only when the count is below the amount.
            UI.AddButton2(LM.Get("ranfom_hardtime_button_title"), _buttonTooltip, "Help", true, () =>
			{
				if (_resourceName == "people")
					return GC.Population <= _resourceAmount;

				return GC.ResourcesContext[_resourceName].Count < _resourceAmount;
			});

            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

    }
}
