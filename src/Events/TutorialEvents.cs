/*
 * Runs the game's step-by-step tutorial as a set of GameEvent subclasses. Each stage guides one
 * action: it locks the end-turn button and pins tooltips on cells, tasks or UI buttons, then
 * releases them once its IsEnded condition holds. Stages hand off through GC.RunEvent (placing a
 * worker leads to the end-turn step, an improvement leads to the cancel hint) and through flags in
 * the shared "globals" event, chiefly "tutorial_mode", which most stages check before changing the
 * UI. UI setup is usually deferred by queueing Begin2 by name, and notifications and buttons also
 * name their callback methods as strings, so those methods must keep their names. Every
 * DisableTutorial clears "tutorial_mode", sets GlobalState.Instance.TutorialPassed and unlocks the
 * techs and cults buttons, so the player can leave the tutorial from the dialogs that offer it.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics.Experimental;

namespace Events
{
	/// <summary>
	/// Asks the player to end the first turn: pins explanations on the turn button and the food
	/// resource, offers the food dialog through a notification, and on End calls
	/// StartTutorial(false) on the drag-worker controller, the counterpart of the true call in
	/// Tutorial1PlaceWorker.
	/// </summary>
	public class Tutorial1EndTurn: GameEvent
	{
		public Tutorial1EndTurn() { }

		/// <summary>
		/// Moment the stage became visible; End subtracts it from now and reports whole seconds,
		/// truncated, so 12.9 s is sent as 12.
		/// </summary>
		DateTime _showTime;

		public override void Begin()
		{
			// Duration starts at 1, and Step lowers it to 0 after a single call.
			Duration = 1;
			GC.ResourcesContext["food"].SetExtraTip(LM.Get("tutorial_resource_description"));

			UI.SetTooltip("turn", LM.Get("tutorial_press_end_turn"));
			// Locked so the hint stays shown; LaterStep releases it.
			UI.SetTooltipLocked("turn", true);

			// "ShowDialog" names the method below that the notification calls back, so renaming
			// that method means changing this string.
			UI.AddNotification(this, "icon_thoth", "menu_green", "ShowDialog", LM.Get("tutorial_food_title"));

			_showTime = DateTime.Now;
		}

		public override void Step()
		{
			Duration--;
		}

		public override void LaterStep()
		{
			UI.SetTooltipLocked("turn", false);
		}

		public override void End()
		{
			// Empty strings clear the extra tip and the tooltip set in Begin.
			GC.ResourcesContext["food"].SetExtraTip(string.Empty);
			UI.SetTooltip("turn", string.Empty);
			AnalyticsEvent.Custom("Tutorial: make first turn", new System.Collections.Generic.Dictionary<string, object> { { "time", (int)(DateTime.Now - _showTime).TotalSeconds } });

			// DisableTutorial makes the same call, so the drag helper is switched the same way
			// whether the stage ends normally or is skipped.
			TutorialDragWorkerController.Instance.StartTutorial(false);
		}

		public void ShowDialog()
		{
			UI.CreateDialog(this, LM.Get("tutorial_food_title"), LM.Get("tutorial_food_text"), "chief_teaches");
			// The button calls DisableTutorial by name.
			UI.AddButton(LM.Get("button_disable_tutorial_text"), LM.Get("button_disable_tutorial_tooltip"), "DisableTutorial");
			UI.AddCloseButton();
			UI.ShowDialog();
		}

		/// <summary>
		/// Skips the rest of the tutorial from this dialog. It unlocks the held-back buttons,
		/// clears "tutorial_mode", runs TutorialUnblockExplore and queues exploring on every cell
		/// linked to the start cell. Tutorial2StartExploring only starts while "tutorial_mode" is
		/// set, so it will not queue exploration itself.
		/// </summary>
		public void DisableTutorial()
		{
			UI.UnlockButton("cult_actions");
			UI.UnlockButton("add_worker");
			UI.UnlockButton("del_worker");
			UI.UnlockButton("techs");
			UI.UnlockButton("cults");

			GC.Events["globals"].Set("tutorial_mode", false);
			GlobalState.Instance.TutorialPassed = true;

			GC.RunEvent("TutorialUnblockExplore");

			foreach (var cellId in GC.CellConnections[Global.StartCell].ConnectedCellIds)
			{
				Global.AddExploreTask(GC.City.Cells[cellId]);
			}

			AnalyticsEvent.Custom("Disable tutorial", new System.Collections.Generic.Dictionary<string, object> { { "source", "EndTurn" } });

			TutorialDragWorkerController.Instance.StartTutorial(false);
		}
	}

	/// <summary>
	/// Runs only in tutorial mode. Asks for one worker on the start cell, keeps the turn button
	/// locked meanwhile, and then runs Tutorial1EndTurn.
	/// </summary>
	public class Tutorial1PlaceWorker: GameEvent
	{
		public Tutorial1PlaceWorker() { }

		DateTime _showTime;

		public override bool CanWeStart()
		{
			return GC.Events["globals"].Get<bool>("tutorial_mode");
		}

		public override void Begin()
		{
			// Setup is passed to the UI queue by method name rather than run here, so the string
			// must match Begin2.
			UI.ExecuteInQueue("Begin2");
		}

		public void Begin2()
		{
			GC.ResourcesContext["food"].SetExtraTip(LM.Get("tutorial_not_enought_food"));

			GC.City.Cells[Global.StartCell].TooltipText = LM.Get("tutorial_place_workers_here");
			GC.City.Cells[Global.StartCell].IsTooltipLocked = true;

			UI.SetTooltip("worker_slot", LM.Get("tutorial_workers"));
			UI.SetTooltipLocked("worker_slot", true);

			UI.SetTurnButtonTextKey(LM.Get("ui_bottom_end_turn_place_group"));
			// Unlocked only in End, so the turn cannot end until the worker is placed.
			UI.SetTurnButtonLocked(true);

			TutorialDragWorkerController.Instance.StartTutorial(true);

			_showTime = DateTime.Now;
		}

		public override bool IsEnded()
		{
			// Exact comparison: one worker on the start cell ends the stage, while two or more
			// keep it waiting.
			return GC.City.Cells[Global.StartCell].WorkersCount == 1;
		}

		public override void End()
		{
			GC.ResourcesContext["food"].SetExtraTip(string.Empty);
			GC.City.Cells[Global.StartCell].IsTooltipLocked = false;

			UI.SetTurnButtonTextKey("ui_bottom_end_turn_btn");
			UI.SetTurnButtonLocked(false);

			UI.SetTooltipLocked("worker_slot", false);

			AnalyticsEvent.Custom("Tutorial: drag first worker", new System.Collections.Generic.Dictionary<string, object> { { "time", (int)(DateTime.Now - _showTime).TotalSeconds } });

			// Hands off to the end-turn stage.
			GC.RunEvent("Tutorial1EndTurn");
		}
	}

	/// <summary>
	/// Queues an explore task on the tutorial cell and moves the camera there. Keeps the turn
	/// button locked until exactly one worker sits on that cell, and ends after the next LaterStep
	/// or once the tutorial is off.
	/// </summary>
	public class Tutorial2StartExploring: GameEvent
	{
		public Tutorial2StartExploring() { }

		string _targetCellId;
		/// <summary>
		/// Only the cell ID is kept; every read resolves the cell through GC.GetCell, and assigning
		/// null stores a null ID. The property itself is excluded from JSON.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
		CellContext _targetCell
		{
			get { return GC.GetCell(_targetCellId); }
			set { _targetCellId = value?.ID; }
		}

		DateTime _showTime;
		/// <summary>
		/// Set by LaterStep, or by Update once the tutorial has been passed; IsEnded reads it.
		/// </summary>
		bool _canEnd;

		public override bool CanWeStart()
		{
			return GC.Events["globals"].Get<bool>("tutorial_mode");
		}

		public override void Begin()
		{
			UI.ExecuteInQueue("Begin2");
		}

		public void Begin2()
		{
			UI.SetTurnButtonTextKey(LM.Get("tutorial_start_exploring_end_turn"));
			UI.SetTurnButtonLocked(true);

			_targetCell = GC.City.Cells[Global.GetExploringCellForTutorial()];
			Global.AddExploreTask(_targetCell);
			UI.MoveCameraTo(_targetCell);
			_targetCell.TooltipText = LM.Get("tutorial_explore");
			_targetCell.IsTooltipLocked = true;

			_showTime = DateTime.Now;
		}

		public override void Update()
		{
			// After the tutorial was skipped, Update stops driving the turn button and lets the
			// stage end.
			if (GlobalState.Instance.TutorialPassed)
			{
				_canEnd = true;
				return;
			}

			// Re-resolves the target when it is unset, as when Update runs before the queued
			// Begin2.
			if (_targetCell == null)
				_targetCell = GC.City.Cells[Global.GetExploringCellForTutorial()];

			// Rechecked every Update, so removing the worker relocks the button: 1 worker unlocks
			// it, while 0 or 2 lock it again.
			if (_targetCell.WorkersCount == 1)
			{
				_targetCell.IsTooltipLocked = false;
				UI.SetTurnButtonTextKey("ui_bottom_end_turn_btn");
				UI.SetTurnButtonLocked(false);
			}
			else
			{
				_targetCell.IsTooltipLocked = true;
				UI.SetTurnButtonTextKey(LM.Get("tutorial_start_exploring_end_turn"));
				UI.SetTurnButtonLocked(true);
			}
		}

		public override void LaterStep()
		{
			_canEnd = true;
		}

		public override bool IsEnded()
		{
			return _canEnd || !GC.Events["globals"].Get<bool>("tutorial_mode");
		}

		public void ShowDialog()
		{
			UI.CreateDialog(this, LM.Get("tutorial_exploring_title"), LM.Get("tutorial_exploring_text"), "chief_teaches");
			UI.AddButton(LM.Get("button_disable_tutorial_text"), LM.Get("button_disable_tutorial_tooltip"), "DisableTutorial");
			UI.AddCloseButton();
			UI.ShowDialog();
		}

		public override void DoEnd()
		{
			// base.DoEnd runs first, and the timing event is sent after it.
			base.DoEnd();

			AnalyticsEvent.Custom("Tutorial: start exploring", new System.Collections.Generic.Dictionary<string, object> { { "time", (int)(DateTime.Now - _showTime).TotalSeconds } });
		}

		public void DisableTutorial()
		{
			_targetCell.IsTooltipLocked = false;

			UI.SetTurnButtonTextKey("ui_bottom_end_turn_btn");
			UI.SetTurnButtonLocked(false);

			GC.Events["globals"].Set("tutorial_mode", false);
			GlobalState.Instance.TutorialPassed = true;

			UI.UnlockButton("add_worker");
			UI.UnlockButton("del_worker");
			UI.UnlockButton("cult_actions");
			UI.UnlockButton("techs");
			UI.UnlockButton("cults");

			// Also releases the add_worker tooltip lock that Tutorial3PlaceWorker sets.
			UI.SetTooltipLocked("add_worker", false);

			AnalyticsEvent.Custom("Disable tutorial", new System.Collections.Generic.Dictionary<string, object> { { "source", "StartExploring" } });

			GC.RunEvent("TutorialUnblockExplore");

			// Same explore setup as in Tutorial1EndTurn.DisableTutorial.
			foreach (var cellId in GC.CellConnections[Global.StartCell].ConnectedCellIds)
			{
				Global.AddExploreTask(GC.City.Cells[cellId]);
			}
		}
	}

	/// <summary>
	/// Unlocks worker creation and keeps the turn locked until two workers are busy. Reaching a
	/// population of two swaps the hint text once.
	/// </summary>
	public class Tutorial3PlaceWorker: GameEvent
	{
		public Tutorial3PlaceWorker() { }

		DateTime _showTime;
		bool _changeTooltip;
		bool _canEnd;

		public override bool CanWeStart()
		{
			return GC.Events["globals"].Get<bool>("tutorial_mode");
		}

		public override void Begin()
		{
			// Reset on each Begin, so a rerun starts with the first hint and cannot end before a
			// LaterStep.
			_changeTooltip = false;
			_canEnd = false;
			UI.ExecuteInQueue("Begin2");
		}

		public void Begin2()
		{
			UI.UnlockButton("add_worker");
			UI.SetTooltip("add_worker", LM.Get("tutorial_create_worker"));
			UI.SetTooltipLocked("add_worker", true);

			UI.SetTurnButtonTextKey(LM.Get("ui_bottom_end_turn_create_worker"));
			UI.SetTurnButtonLocked(true);

			_showTime = DateTime.Now;
		}

		public override void Update()
		{
			// Fires once: _changeTooltip blocks repeats, so later population changes leave the
			// add_worker lock alone.
			if (GC.Population == 2 && !_changeTooltip)
			{
				UI.SetTooltipLocked("add_worker", false);
				UI.SetTurnButtonTextKey(LM.Get("ui_bottom_end_turn_assign_worker"));
				_changeTooltip = true;
			}

			// Rechecked each Update: BusyWorkers 2 unlocks the button, while 1 or 3 locks it with
			// the assign-worker text.
			if (GC.BusyWorkers == 2)
			{
				UI.SetTurnButtonTextKey("ui_bottom_end_turn_btn");
				UI.SetTurnButtonLocked(false);
			}
			else
			{
				UI.SetTurnButtonTextKey(LM.Get("ui_bottom_end_turn_assign_worker"));
				UI.SetTurnButtonLocked(true);
			}
		}

		public override void LaterStep()
		{
			_canEnd = true;
		}

		public override bool IsEnded()
		{
			return _canEnd || !GC.Events["globals"].Get<bool>("tutorial_mode");
		}

		public override void End()
		{
			UI.UnlockButton("cult_actions");
			UI.UnlockButton("del_worker");
			GameContext.Current.NotifySubscribers();
			UI.SetTurnButtonTextKey("ui_bottom_end_turn_btn");
			UI.SetTurnButtonLocked(false);

			// Offers the population dialog after the stage has ended, so its DisableTutorial can
			// be used from then on.
			UI.AddNotification(this, "icon_thoth", "menu_green", "ShowDialog", LM.Get("tutorial_population_title"));

			AnalyticsEvent.Custom("Tutorial: 3turn - Place worker", new System.Collections.Generic.Dictionary<string, object> { { "time", (int)(DateTime.Now - _showTime).TotalSeconds } });
		}

		public void ShowDialog()
		{
			UI.CreateDialog(this, LM.Get("tutorial_population_title"), LM.Get("tutorial_population_text"), "chief_teaches");
			UI.AddButton(LM.Get("button_disable_tutorial_text"), LM.Get("button_disable_tutorial_tooltip"), "DisableTutorial");
			UI.AddCloseButton();
			UI.ShowDialog();
		}

		public void DisableTutorial()
		{
			UI.SetTurnButtonTextKey("ui_bottom_end_turn_btn");
			UI.SetTurnButtonLocked(false);
			UI.UnlockButton("techs");
			UI.UnlockButton("cults");

			GC.Events["globals"].Set("tutorial_mode", false);
			GlobalState.Instance.TutorialPassed = true;

			GC.RunEvent("TutorialUnblockExplore");

			foreach (var cellId in GC.CellConnections[Global.StartCell].ConnectedCellIds)
			{
				Global.AddExploreTask(GC.City.Cells[cellId]);
			}

			// Clears any improvement hint on the tutorial cell, such as the one
			// Tutorial4CreateWorker pins; the null check covers a cell with no such task.
			var currentCell = GC.City.Cells[Global.GetExploringCellForTutorial()];
			currentCell.IsTooltipLocked = false;
			var improve = currentCell.FindTask("task_improvements_name");
			if (improve != null)
				improve.TutorialTooltipText = null;

			AnalyticsEvent.Custom("Disable tutorial", new System.Collections.Generic.Dictionary<string, object> { { "source", "PlaceWorker" } });
		}
	}

	/// <summary>
	/// Starts only while no cell has an improvement built or under way. In tutorial mode it guides
	/// the player to put a worker on the tutorial cell and start its improvement task, moving the
	/// hint from cell to task and back as workers come and go. Ends when the improvement progress
	/// task exists or tutorial mode is off.
	/// </summary>
	public class Tutorial4CreateWorker: GameEvent
	{
		public Tutorial4CreateWorker() { }

		string _targetCellId;
		[Newtonsoft.Json.JsonIgnore]
		CellContext _targetCell
		{
			get { return GC.GetCell(_targetCellId); }
			set { _targetCellId = value?.ID; }
		}

		string _targetTaskName;
		/// <summary>
		/// Which hint is showing: the cell tooltip before a worker arrives, or the task tooltip
		/// after. Begin2 starts with the cell one.
		/// </summary>
		bool _cellTooltipActive;
		bool _taskTooltipActive;
		DateTime _showTime;
		/// <summary>
		/// Makes the timing event go out only the first time a worker reaches the cell.
		/// </summary>
		bool _statisticsSent;

		public override bool CanWeStart()
		{
			return !GC.City.Cells.Values.Any(x => x.HasBuildedImprovementsOrInprogress());
		}

		public override void Begin()
		{
			// Outside tutorial mode Begin2 never runs, so _targetCell stays unset until IsEnded
			// resolves it.
			if (GC.Events["globals"].Get<bool>("tutorial_mode"))
				UI.ExecuteInQueue("Begin2");
		}

		public void Begin2()
		{
			_targetCell = GC.City.Cells[Global.GetExploringCellForTutorial()];
			UI.MoveCameraTo(_targetCell);
			_targetTaskName = "task_improvements_name";
			
			// With micromanaged construction, the texts name the specific improvement taken from
			// GetImprovementName.
			var isMicroContrusction = Global.GameParamSelected("micromanagement_construction");
			var cellText = LM.Get("tutorial_create_improvement");
			if(isMicroContrusction)
				cellText = LM.Get("tutorial_create_improvement_micromanagement_construction", GetImprovementName());

			_targetCell.TooltipText = cellText;
			_targetCell.IsTooltipLocked = true;

			_cellTooltipActive = true;
			_taskTooltipActive = false;

			var turnButtonKey = LM.Get("ui_bottom_end_turn_create_improvement");
			if (isMicroContrusction)
				turnButtonKey = LM.Get("ui_bottom_end_turn_create_improvement_micromanagement_construction", GetImprovementName());

			UI.SetTurnButtonTextKey(turnButtonKey);
			UI.SetTurnButtonLocked(true);

			_showTime = DateTime.Now;
		}

		public override void Update()
		{
			if (!GC.Events["globals"].Get<bool>("tutorial_mode"))
				return;

			// Cell to task: the first worker on the cell unlocks its tooltip and moves the hint
			// onto the improvement task.
			if (_cellTooltipActive && _targetCell.WorkersCount > 0)
			{
				_targetCell.IsTooltipLocked = false;
				_cellTooltipActive = false;
				var taskTootipText = LM.Get("tutorial_create_improvement_task");
				if (Global.GameParamSelected("micromanagement_construction"))
					taskTootipText = LM.Get("tutorial_create_improvement_task_micromanagement_construction", GetImprovementName());

				_targetCell.FindTask(_targetTaskName).TutorialTooltipText = taskTootipText;
				_taskTooltipActive = true;

				if (!_statisticsSent)
				{
					_statisticsSent = true;
					AnalyticsEvent.Custom("Tutorial: Create worker (create improvement)", new System.Collections.Generic.Dictionary<string, object> { { "time", (int)(DateTime.Now - _showTime).TotalSeconds } });
				}
			}

			// Task back to cell: if every worker leaves, the cell hint is pinned again and the
			// task hint cleared.
			if (_taskTooltipActive && _targetCell.WorkersCount == 0)
			{
				_targetCell.IsTooltipLocked = true;
				_cellTooltipActive = true;
				_targetCell.FindTask(_targetTaskName).TutorialTooltipText = null;
				_taskTooltipActive = false;
			}
		}

		public override bool IsEnded()
		{
			// Needed because Begin2 is skipped outside tutorial mode and may not have run yet.
			if (_targetCell == null)
				_targetCell = GC.City.Cells[Global.GetExploringCellForTutorial()];

			// Completion is detected by the improvement progress task appearing on the cell, not
			// by the improvement task itself.
			return _targetCell.HasTask(ImprovementProgressTaskTemplate.TaskName) || !GC.Events["globals"].Get<bool>("tutorial_mode");
		}

		public override void End()
		{
			// Tooltip cleanup and the hint stage happen only in tutorial mode; the notification
			// below is added either way.
			if (GC.Events["globals"].Get<bool>("tutorial_mode"))
			{
				_targetCell.IsTooltipLocked = false;
				var task = _targetCell.FindTask(_targetTaskName);
				if (task != null)
					task.TutorialTooltipText = null;

				UI.SetTurnButtonTextKey("ui_bottom_end_turn_btn");
				UI.SetTurnButtonLocked(false);

				UI.ExecuteInQueue("ShowHint");
			}

			UI.AddNotification(this, "icon_thoth", "menu_green", "ShowDialog", LM.Get("tutorial_improvements_title"));
		}

		public void ShowHint()
		{
			// Runs the cancel-hint stage with this cell as its argument; Tutorial4ImprovementHint
			// reads its task from CurrentCell.
			GC.RunEvent("Tutorial4ImprovementHint", _targetCell);
		}

		public void ShowDialog()
		{
			UI.CreateDialog(this, LM.Get("tutorial_improvements_title"), LM.Get("tutorial_improvements_text"), "chief_teaches");
			// The skip button is offered only while the tutorial is still on.
			if (GC.Events["globals"].Get<bool>("tutorial_mode"))
				UI.AddButton(LM.Get("button_disable_tutorial_text"), LM.Get("button_disable_tutorial_tooltip"), "DisableTutorial");
			UI.AddCloseButton();
			UI.ShowDialog();
		}

		public void ShowDialog2()
		{
			UI.CreateDialog(this, LM.Get("tutorial_tasks_title"), LM.Get("tutorial_tasks_text"), "chief_teaches");
			UI.AddButton(LM.Get("button_disable_tutorial_text"), LM.Get("button_disable_tutorial_tooltip"), "DisableTutorial");
			UI.AddCloseButton();
			UI.ShowDialog();
		}

		public void DisableTutorial()
		{
			UI.UnlockButton("techs");
			UI.UnlockButton("cults");

			GC.Events["globals"].Set("tutorial_mode", false);
			GlobalState.Instance.TutorialPassed = true;
			UI.SetTurnButtonTextKey("ui_bottom_end_turn_btn");
			UI.SetTurnButtonLocked(false);

			var currentCell = GC.City.Cells[Global.GetExploringCellForTutorial()];
			currentCell.IsTooltipLocked = false;
			var improve = currentCell.FindTask("task_improvements_name");
			if (improve != null)
				improve.TutorialTooltipText = null;

			AnalyticsEvent.Custom("Disable tutorial", new System.Collections.Generic.Dictionary<string, object> { { "source", "CreateWorker" } });
		}

		/// <summary>
		/// Returns LM.Get of the Name of the first ability the improvement task activates.
		/// </summary>
		string GetImprovementName()
		{
			var task = _targetCell.FindTask(_targetTaskName);
			var abilityName = task.ActivatedAbilities.FirstOrDefault().Name;
			return LM.Get(abilityName);
		}
	}

	/// <summary>
	/// Shows the cancel hint on the improvement task of CurrentCell for one step, then clears it in
	/// LaterStep.
	/// </summary>
	public class Tutorial4ImprovementHint: GameEvent
	{
		public Tutorial4ImprovementHint() { }

		string _targetTaskName;

		public override void Begin()
		{
			Duration = 1;
			_targetTaskName = "task_improvements_name";
			CurrentCell.FindTask(_targetTaskName).TutorialTooltipText = LM.Get("tutorial_cancel_improvement_task");
		}

		public override void Step()
		{
			Duration--;
		}

		public override void LaterStep()
		{
			var task = CurrentCell.FindTask(_targetTaskName);
			// The task may no longer exist by LaterStep, so the clear is guarded.
			if (task != null)
				task.TutorialTooltipText = null;
		}
	}

	/// <summary>
	/// One-time luxury dialog, offered only in tutorial mode.
	/// </summary>
	public class Tutorial5Luxury: GameEvent
	{
		public Tutorial5Luxury() { }

		public override bool CanWeStart()
		{
			return GC.Events["globals"].Get<bool>("tutorial_mode") && !GC.Events["globals"].Get<bool>("IsLuxuryTutorialCompleted");
		}

		public override void Begin()
		{
			// Set in Begin, before the queued Begin2, so CanWeStart refuses any later start even
			// if the dialog is never opened.
			GC.Events["globals"].Set("IsLuxuryTutorialCompleted", true);

			UI.ExecuteInQueue("Begin2");
		}

		public void Begin2()
		{
			UI.AddNotification(this, "icon_thoth", "menu_green", "ShowDialog", LM.Get("tutorial_luxury_title"));
		}

		public void ShowDialog()
		{
			UI.CreateDialog(this, LM.Get("tutorial_luxury_title"), LM.Get("tutorial_luxury_text"), "chief_teaches");
			UI.AddButton(LM.Get("button_disable_tutorial_text"), LM.Get("button_disable_tutorial_tooltip"), "DisableTutorial");
			UI.AddCloseButton();
			UI.ShowDialog();
		}

		public void DisableTutorial()
		{
			UI.UnlockButton("techs");
			UI.UnlockButton("cults");

			GC.Events["globals"].Set("tutorial_mode", false);
			GlobalState.Instance.TutorialPassed = true;

			AnalyticsEvent.Custom("Disable tutorial", new System.Collections.Generic.Dictionary<string, object> { { "source", "Luxury" } });
		}
	}

	/// <summary>
	/// Starts the RandomHyenas event and points the player at a worked cell with a hyena task.
	/// Keeps the turn button locked until the hyenas are attacked or worshipped, the task turns
	/// endless, or the tutorial is switched off.
	/// </summary>
	public class Tutorial6Animals: GameEvent
	{
		public Tutorial6Animals() { }

		string _targetCellId;
		[Newtonsoft.Json.JsonIgnore]
		CellContext _targetCell
		{
			get { return GC.GetCell(_targetCellId); }
			set { _targetCellId = value?.ID; }
		}

		string _targetTaskName;

		public override bool CanWeStart()
		{
			// Delegates to RandomHyenas, so this stage starts only when that event could.
			return GC.Events["RandomHyenas"].CanWeStart();
		}

		public override void Begin()
		{
			GC.RunEvent("RandomHyenas");

			UI.ExecuteInQueue("Begin2");
		}

		public void Begin2()
		{
			// Target is the first cell with workers and a hyena task. It can still be null, which
			// the camera move and the tooltip guard against.
			if (_targetCell == null)
				FindTargetCell();

			// This class sets the flag but never resets it.
			GC.Events["globals"].Set("TutorialKillAnimalMode", true);

			if (_targetCell != null)
				UI.MoveCameraTo(_targetCell);

			_targetTaskName = "task_hyenas_name";
			if (_targetCell != null)
				_targetCell.FindTask(_targetTaskName).TutorialTooltipText = LM.Get("tutorial_attack_hyenas");

			UI.SetTurnButtonTextKey(LM.Get("ui_bottom_end_turn_attack_hyenas"));
			UI.SetTurnButtonLocked(true);

			UI.AddNotification(this, "icon_thoth", "menu_green", "ShowDialog", LM.Get("tutorial_animals_title"));
		}

		private void FindTargetCell()
		{
			// Takes the first matching cell in the order the cell dictionary yields its values.
			if (_targetCell == null)
				_targetCell = GC.City.Cells.Values.FirstOrDefault(x => x.WorkersCount > 0 && x.HasTask("task_hyenas_name"));
		}

		public override bool IsEnded()
		{
			if (_targetCell == null)
				FindTargetCell();

			// Without a target the stage keeps waiting, and the lookup is retried on each call.
			if (_targetCell == null)
				return false;

			var task = _targetCell.FindTask(_targetTaskName);
			// An endless hyena task also ends the stage.
			if (task != null && task.Endless)
				return true;

			// Otherwise the stage is done once an attack or worship task appears on the cell, or
			// the tutorial is off.
			return _targetCell.HasTask("task_attack_animal_name") || _targetCell.HasTask("task_animal_worshipped_name")
				|| !GC.Events["globals"].Get<bool>("tutorial_mode");
		}

		public override void End()
		{
			if (_targetCell != null)
			{
				var task = _targetCell.FindTask(_targetTaskName);
				if (task != null)
					task.TutorialTooltipText = null;
			}

			// Cleared whether or not a target cell was ever found.
			GC.Events["globals"].Set("AnimalsLocked", false);

			UI.SetTurnButtonTextKey("ui_bottom_end_turn_btn");
			UI.SetTurnButtonLocked(false);
		}

		public void ShowDialog()
		{
			UI.CreateDialog(this, LM.Get("tutorial_animals_title"), LM.Get("tutorial_animals_text"), "chief_teaches");
			UI.AddButton(LM.Get("button_disable_tutorial_text"), LM.Get("button_disable_tutorial_tooltip"), "DisableTutorial");
			UI.AddCloseButton();
			UI.ShowDialog();
		}

		public void DisableTutorial()
		{
			UI.UnlockButton("techs");
			UI.UnlockButton("cults");

			GC.Events["globals"].Set("tutorial_mode", false);

			UI.SetTurnButtonTextKey("ui_bottom_end_turn_btn");
			UI.SetTurnButtonLocked(false);

			if (_targetCell != null)
			{
				var task = _targetCell.FindTask(_targetTaskName);
				if (task != null)
					task.TutorialTooltipText = null;
			}

			GlobalState.Instance.TutorialPassed = true;

			AnalyticsEvent.Custom("Disable tutorial", new System.Collections.Generic.Dictionary<string, object> { { "source", "Animals" } });
		}
	}

	/// <summary>
	/// Unblocks techs in every mode. In tutorial mode it also locks the turn and pins the techs
	/// tooltip until the "tutorial_tech_learnt" flag is set.
	/// </summary>
	public class Tutorial7LearnTech: GameEvent
	{
		public Tutorial7LearnTech() { }

		DateTime _showTime;

		public override void Begin()
		{
			// Runs before any mode check, so techs are unblocked even outside the tutorial.
			GC.RunEvent("TutorialUnblockTechs");

			UI.ExecuteInQueue("Begin2");
		}

		public void Begin2()
		{
			if(GC.Events["globals"].Get<bool>("tutorial_mode"))
			{
				_showTime = DateTime.Now;

				UI.SetTurnButtonTextKey(LM.Get("tutorial_7_learn_tech_end_turn"));
				UI.SetTurnButtonLocked(true);

				UI.SetTooltip("techs", LM.Get("tutorial_tech_is_good"));
				UI.SetTooltipLocked("techs", true);
			}
		}

		public override bool IsEnded()
		{
			// Ends on a globals flag that this class never sets.
			return GC.Events["globals"].Get<bool>("tutorial_tech_learnt");
		}

		public override void End()
		{
			UI.SetTurnButtonTextKey("ui_bottom_end_turn_btn");
			UI.SetTurnButtonLocked(false);

			UI.SetTooltipLocked("techs", false);

			// Timing is sent only in tutorial mode, the only case in which Begin2 stored
			// _showTime.
			if (GC.Events["globals"].Get<bool>("tutorial_mode"))
			{
				AnalyticsEvent.Custom("Tutorial: Learn tech", new System.Collections.Generic.Dictionary<string, object> { { "time", (int)(DateTime.Now - _showTime).TotalSeconds } });
			}
		}
	}

	public class Tutorial8Society: GameEvent
	{
		public Tutorial8Society() { }

		public override void Begin()
		{
			// The notification is added right away, while the society event waits in the queue.
			UI.ExecuteInQueue("Begin2");

			UI.AddNotification(this, "icon_thoth", "menu_green", "ShowDialog1", LM.Get("tutorial_society_title"));
		}

		public void Begin2()
		{
			if (GC.Events["globals"].Get<bool>("tutorial_mode"))
			{
				// If SocietyFirstContactByPlayer has already run, one of six follow-up events is
				// picked by RandomElement; otherwise SocietyFirstContact runs.
				if (GC.Events["SocietyFirstContactByPlayer"].WasRun)
				{
					var eventName = new[] {
						"CooperativeHunting",
						"ExpulsionOfStranger",
						"IntertribalMarriage",
						"JointRitual",
						"NewKnowledge",
						"RiseOfStranger"
					}.RandomElement();

					GC.RunEvent(eventName);
				}
				else
					GC.RunEvent("SocietyFirstContact");
			}
		}

		public void ShowDialog1()
		{
			UI.CreateDialog(this, LM.Get("tutorial_society_title"), LM.Get("tutorial_society_text"), "chief_teaches");
			if (GC.Events["globals"].Get<bool>("tutorial_mode"))
				UI.AddButton(LM.Get("button_disable_tutorial_text"), LM.Get("button_disable_tutorial_tooltip"), "DisableTutorial");
			UI.AddCloseButton();
			UI.ShowDialog();
		}

		public void DisableTutorial()
		{
			AnalyticsEvent.Custom("Disable tutorial", new System.Collections.Generic.Dictionary<string, object> { { "source", "Society" } });

			UI.UnlockButton("techs");
			UI.UnlockButton("cults");

			GC.Events["globals"].Set("tutorial_mode", false);
			GlobalState.Instance.TutorialPassed = true;
		}
	}

	public class Tutorial9WorshipCult: GameEvent
	{
		public Tutorial9WorshipCult() { }

		DateTime _showTime;

		public override bool CanWeStart()
		{
			// Needs at least 10 authority: 9 keeps the stage waiting, and 10 lets it start.
			return GC.ResourcesContext["authority"].Count >= 10;
		}

		public override void Begin()
		{
			UI.ExecuteInQueue("Begin2");
		}

		public void Begin2()
		{
			// Cults are unblocked before the mode check, so outside the tutorial this is the only
			// effect.
			GC.RunEvent("TutorialUnblockCults");

			if (GC.Events["globals"].Get<bool>("tutorial_mode"))
			{
				UI.SetTurnButtonTextKey(LM.Get("tutorial_9_worship_cult_end_turn"));
				UI.SetTurnButtonLocked(true);

				UI.SetTooltip("cults", LM.Get("tutorial_cults_tooltip"));
				UI.SetTooltipLocked("cults", true);

				_showTime = DateTime.Now;
			}
		}

		public override bool IsEnded()
		{
			// Ends on the "TutorialCultWorshipped" globals flag, which this class never sets.
			return GC.Events["globals"].Get<bool>("TutorialCultWorshipped");
		}

		public override void End()
		{
			UI.SetTurnButtonTextKey("ui_bottom_end_turn_btn");
			UI.SetTurnButtonLocked(false);

			UI.SetTooltipLocked("cults", false);

			if (GC.Events["globals"].Get<bool>("tutorial_mode"))
			{
				AnalyticsEvent.Custom("Tutorial: Worship cult", new System.Collections.Generic.Dictionary<string, object> { { "time", (int)(DateTime.Now - _showTime).TotalSeconds } });
			}
		}
	}

	/// <summary>
	/// One-time army dialog. Unlike Tutorial5Luxury, CanWeStart does not require tutorial mode;
	/// only the skip button depends on it.
	/// </summary>
	public class TutorialArmy: GameEvent
	{
		public TutorialArmy() { }

		public override bool CanWeStart()
		{
			return !GC.Events["globals"].Get<bool>("IsArmyTutorialCompleted");
		}

		public override void Begin()
		{
			// Marks completion in Begin, so CanWeStart refuses any rerun.
			GC.Events["globals"].Set("IsArmyTutorialCompleted", true);

			UI.ExecuteInQueue("Begin2");
		}

		public void Begin2()
		{
			UI.AddNotification(this, "icon_thoth", "menu_green", "ShowDialog2", LM.Get("tutorial_army_title"));
		}

		public void ShowDialog2()
		{
			UI.CreateDialog(this, LM.Get("tutorial_army_title"), LM.Get("tutorial_army_text"), "chief_teaches");
			if (GC.Events["globals"].Get<bool>("tutorial_mode"))
				UI.AddButton(LM.Get("button_disable_tutorial_text"), LM.Get("button_disable_tutorial_tooltip"), "DisableTutorial");
			UI.AddCloseButton();
			UI.ShowDialog();
		}

		public void DisableTutorial()
		{
			UI.UnlockButton("techs");
			UI.UnlockButton("cults");

			GC.Events["globals"].Set("tutorial_mode", false);
			GlobalState.Instance.TutorialPassed = true;
		}
	}
}
