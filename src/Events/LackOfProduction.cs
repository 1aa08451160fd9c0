/*
 * Reacts to falling production in one of two modes, chosen in RunBegin. When no city cell has a
 * houses task, _onlyNotification is set and the event only posts a notification, in RunBegin and
 * again on every Step, while some cell has an improvement-progress task. Otherwise it shows an
 * effect whose ShowEffect dialog offers help targets, and keeps Global's extra fire chance at
 * GetEventDebuff until RunEnd resets it. Update uses _activated from the previous call to choose
 * between starting, updating and ending.
 */
namespace Events
{
	using System.Linq;
	using UnityEngine;

	public class LackOfProduction : GameEvent
	{
		private bool _onlyNotification;
		private string _workshopTarget;
		private string _pastureTarget;
		private string _fieldsTarget;
		private bool _activated;

		public override void Update()
		{
			// Count 10 with Production -12 gives -2 and activates the event. Count 15 gives 3, so
			// the event waits even though production is negative.
			var canRun = GC.ResourcesContext["production"].Production < 0 &&
				GC.ResourcesContext["production"].Count + GC.ResourcesContext["production"].Production <= 0;

			if (_activated)
			{
				if (canRun)
				{
					RunUpdate();
				}
				else
				{
					RunEnd();
				}
			}
			else if (canRun)
			{
				RunBegin();
			}

			_activated = canRun;
		}

		private void RunBegin()
		{
			// Decided once per activation: building houses later does not switch to the full
			// effect until production recovers and the event starts again.
			_onlyNotification = GC.City.GetAllCells().All(x => !x.HasTask("houses"));

			if (_onlyNotification)
			{
				if (GC.City.GetAllCells().Any(x => x.HasTask(ImprovementProgressTaskTemplate.TaskName)))
				{
					UI.AddNotification(this, "icon_hammer", "menu_red", "GoToImprovement",
												 LM.Get("lack_of_production_title"), true);
				}
				// Returns early so neither the effect nor the fire chance is set in this mode,
				// which is why RunUpdate and RunEnd skip as well.
				return;
			}
			
			UI.AddEffect(this, "icon_hammer", "menu_red", "ShowEffect", LM.Get("lack_of_production_title"));
			Global.SetExtraChanceToRunFire(GetEventDebuff());
		}

		private void RunUpdate()
		{
			if (_onlyNotification)
				return;
   
			Global.SetExtraChanceToRunFire(GetEventDebuff());
		}

		private void RunEnd()
		{
			if (_onlyNotification)
				return;

			UI.DeleteEffect(this);
			Global.SetExtraChanceToRunFire(0);
		}

		public override void Step()
		{
			if (_activated && _onlyNotification)
			{
				if (GC.City.GetAllCells().Any(x => x.HasTask(ImprovementProgressTaskTemplate.TaskName)))
				{
					UI.AddNotification(this, "icon_hammer", "menu_red", "GoToImprovement",
												 LM.Get("lack_of_production_title"), true);
				}
			}
		}

		public override bool IsEnded()
		{
			return false;
		}
		
		private float GetEventDebuff()
		{
			var effect = 0.01f * -GC.ResourcesContext["production"].Production / GC.Population;
			// Production -200 with Population 100 gives 0.1 + 0.01 * 200 / 100 = 0.12. The result
			// reaches the 1.0 cap only when the deficit is at least 90 times the population.
			return Mathf.Clamp(0.1f + effect, 0.1f, 1.0f);
		}
		
		public void GoToImprovement()
		{
			// Takes the first cell with an improvement-progress task and passes the cell itself to
			// MoveCameraTo, unlike the Show methods, which look up a stored ID.
			var effectTarget = GC.City.Cells.Values.FirstOrDefault(x => x.HasTask(ImprovementProgressTaskTemplate.TaskName));
			if (effectTarget != null)
			{
				UI.MoveCameraTo(effectTarget);
			}
		}
		
		public void ShowEffect()
		{
			UI.CreateDialog(this, LM.Get("lack_of_production_title"),
				LM.Get("lack_of_production_text", GetEventDebuff() * 100, string.Empty), "building_old");

			UI.AddButton(LM.Get("quest_button_help_text"), LM.Get("quest_button_help_tooltip"),
				"ShowHelp");
			AncestorsOblivion startPreparationModel = (AncestorsOblivion)GC.Events["AncestorsOblivion"];
			// The final argument is true when AncestorsOblivion cannot start.
			UI.AddButton(LM.Get("event_ancestors_oblivion_button_start_text"), startPreparationModel.GetButtonTooltipText(), "RunAncestorsOblivion", true, !startPreparationModel.CanWeStart());
			
			UI.AddCloseButton();
			UI.ShowDialog();
		}

		public void RunAncestorsOblivion()
		{
			GC.RunEvent("AncestorsOblivion");
		}

		public void ShowHelp()
		{
			UI.CreateDialog(this, LM.Get("lack_of_production_warning_help_title"),
				LM.Get("lack_of_production_warning_help_text"), "workshop_furniture");
			
			// Each Find method stores the ID of the first explored, society-free cell whose
			// improvements task has the named ability activated. Its button is locked when no such
			// cell is found.
			var lockTarget = !FindWorkshopTarget();
			var tooltipTarget = lockTarget ? LM.Get("lack_of_luxury_warning_help_target_locked") : LM.Get("lack_of_production_warning_help_houses_tooltip");
			UI.AddButton(LM.Get("lack_of_production_warning_help_houses_text"), tooltipTarget, "ShowWorkshop", true, lockTarget);
			
			lockTarget = !FindFieldsTarget();
			tooltipTarget = lockTarget ? LM.Get("lack_of_luxury_warning_help_target_locked") : LM.Get("lack_of_production_warning_help_fields_tooltip");
			UI.AddButton(LM.Get("lack_of_production_warning_help_fields_text"), tooltipTarget, "ShowFields", true, lockTarget);
			
			lockTarget = !FindPastureTarget();
			tooltipTarget = lockTarget ? LM.Get("lack_of_luxury_warning_help_target_locked") : LM.Get("lack_of_production_warning_help_pasture_tooltip");
			UI.AddButton(LM.Get("lack_of_production_warning_help_pasture_text"), tooltipTarget, "ShowPasture", true, lockTarget);

			UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"),
				"ShowEffect");
			UI.AddCloseButton();
			UI.ShowDialog();
		}
		
		private bool FindWorkshopTarget()
		{
			var effectTarget = GC.City.Cells.Values.FirstOrDefault(
				x => x.IsExplored && 
					!x.HasSociety && 
					x.HasTask("task_improvements_name") && 
					x.FindTask("task_improvements_name").ActivatedAbilities.Any(y => y.Name == "ability_workshop_name")
			);
			// Left null when nothing matches, so ShowWorkshop then does nothing.
			_workshopTarget = effectTarget != null ? effectTarget.ID : null;
			return _workshopTarget != null;
		}
		
		public void ShowWorkshop()
		{
			if (_workshopTarget != null)
			{
				UI.MoveCameraTo(GC.GetCell(_workshopTarget));
			}
		}
		
		private bool FindFieldsTarget()
		{
			// Fields here means a cell with the flax field ability.
			var effectTarget = GC.City.Cells.Values.FirstOrDefault(
				x => x.IsExplored && 
					!x.HasSociety && 
					x.HasTask("task_improvements_name") && 
					x.FindTask("task_improvements_name").ActivatedAbilities.Any(y => y.Name == "ability_field_flax_name")
			);
			_fieldsTarget = effectTarget != null ? effectTarget.ID : null;
			return _fieldsTarget != null;
		}
		
		public void ShowFields()
		{
			if (_fieldsTarget != null)
			{
				UI.MoveCameraTo(GC.GetCell(_fieldsTarget));
			}
		}
		
		private bool FindPastureTarget()
		{
			var effectTarget = GC.City.Cells.Values.FirstOrDefault(
				x => x.IsExplored && 
					!x.HasSociety && 
					x.HasTask("task_improvements_name") && 
					x.FindTask("task_improvements_name").ActivatedAbilities.Any(y => y.Name == "ability_pasture_name")
			);
			_pastureTarget = effectTarget != null ? effectTarget.ID : null;
			return _pastureTarget != null;
		}
		
		public void ShowPasture()
		{
			if (_pastureTarget != null)
			{
				UI.MoveCameraTo(GC.GetCell(_pastureTarget));
			}
		}
	}
}
