/*
 * Raises an early luxury warning as an effect with no gameplay modifier. Update compares the
 * current condition with _inRun to add or remove the effect, and stops warning once LackOfLuxury
 * reports IsRun. ShowEffect, ShowHelp and ShowTarget form the dialog flow, with ShowTarget using
 * the cell ID saved by FindTarget.
 */
namespace Events
{
	using System.Linq;
	using UnityEngine;

	public class LackOfLuxuryWarning : GameEvent
	{
		private bool _inRun;
		private string _target;
		
		public LackOfLuxuryWarning()
		{
		}
		
		public override bool IsEnded()
		{
			return false;
		}
		
		public override void Update()
		{
			// Production is counted twice here. Count 8 with Production -4 gives 8 - 8 = 0 and
			// warns, while Count 9 gives 1 and does not.
			var canRun = GC.ResourcesContext["luxury"].Count + 2 * GC.ResourcesContext["luxury"].Production <= 0 && !GC.Events["LackOfLuxury"].IsRun;
			if (_inRun)
			{
				if (!canRun)
				{
					RunEnd();
				}
			}
			else if (canRun)
			{
				RunBegin();
			}

			// Once LackOfLuxury.IsRun is true, canRun is false, so an active warning is removed
			// through RunEnd.
			_inRun = canRun;
		}
		
		private void RunBegin()
		{
			UI.AddEffect(this, "icon_luxury", "menu_red", "ShowEffect",
				LM.Get("lack_of_luxury_warning_title"));
		}
		
		public void ShowEffect()
		{
			UI.CreateDialog(this, LM.Get("lack_of_luxury_warning_title"),
				LM.Get("lack_of_luxury_warning_text"), "workshop_jewelry");
			UI.AddButton(LM.Get("quest_button_help_text"), LM.Get("quest_button_help_tooltip"),
				"ShowHelp");
			UI.AddCloseButton();
			UI.ShowDialog();
		}
		
		public void ShowHelp()
		{
			UI.CreateDialog(this, LM.Get("lack_of_luxury_warning_help_title"),
				LM.Get("lack_of_luxury_warning_help_text"), "workshop_jewelry");
			
			var lockTarget = !FindTarget();
			var tooltipTarget = lockTarget ? LM.Get("lack_of_luxury_warning_help_target_locked") : LM.Get("lack_of_luxury_warning_help_target_tooltip");
			UI.AddButton(LM.Get("lack_of_luxury_warning_help_target_text"), tooltipTarget, "ShowTarget", true, lockTarget);
			
			UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"),
				"ShowEffect");
			UI.AddCloseButton();
			UI.ShowDialog();
		}
		
		private bool FindTarget()
		{
			var effectTarget = GC.City.Cells.Values.FirstOrDefault(
				x => x.IsExplored && 
					!x.HasSociety && 
					x.HasTask("task_improvements_name") && 
					x.FindTask("task_improvements_name").ActivatedAbilities.Any(y => y.Name == "ability_workshop_name")
			);
			// Left null when no cell matches, so ShowTarget then does nothing.
			_target = effectTarget != null ? effectTarget.ID : null;
			return _target != null;
		}
		
		public void ShowTarget()
		{
			if (_target != null)
			{
				UI.MoveCameraTo(GC.GetCell(_target));
			}
		}
		
		private void RunEnd()
		{
			UI.DeleteEffect(this);
		}
	}
}
