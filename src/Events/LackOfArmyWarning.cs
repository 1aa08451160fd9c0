/*
 * Warns when the army resource falls below a quarter of the turn number, adding an effect when the
 * shortage starts and removing it when it ends. Starting the warning also runs the army tutorial
 * if that tutorial can start. The help dialog names the primitive army technology and can point
 * the camera at a city cell with a houses improvement. The event never ends on its own.
 */
using System.Linq;

namespace Events
{
	public class LackOfArmyWarning : GameEvent
	{
		private bool _inRun;
		private string _target;

		public override bool IsEnded()
		{
			return false;
		}

		public override void Update()
		{
			// The threshold grows over time: at turn 40, an army below 10 triggers the warning.
			bool run = GC.ResourcesContext["army"].Count < GC.Turn / 4f;
			if (_inRun)
			{
				if (!run)
				{
					RunEnd();
				}
			}
			else
			{
				if (run)
				{
					RunBegin();
				}
			}
			// Saved after the checks so that RunBegin and RunEnd fire only when the state changes.
			_inRun = run;
		}
		private void RunBegin()
		{
			UI.AddEffect(this, "icon_sword", "menu_red", "ShowEffect", LM.Get("lack_of_army_warning_title"));
			if (GC.Events["TutorialArmy"].CanWeStart())
			{
				GC.RunEvent("TutorialArmy");
			}
		}
		public void ShowEffect()
		{
			UI.CreateDialog(this, LM.Get("lack_of_army_warning_title"), LM.Get("lack_of_army_warning_text"), "barracks");

			UI.AddButton(LM.Get("quest_button_help_text"), LM.Get("quest_button_help_tooltip"), "ShowHelp");
			UI.AddCloseButton();
			UI.ShowDialog(false);
		}
		public void ShowHelp()
		{
			string artTechName = GC.Techs["tech_primitive_army"].Name;

			UI.CreateDialog(this, LM.Get("lack_of_army_warning_help_title"), LM.Get("lack_of_army_warning_help_text", artTechName), "barracks");

			// FindTarget stores the cell ID that ShowTarget uses, and the button is disabled when
			// no cell is found.
			bool disabled = !FindTarget();
			string tooltip = disabled ? LM.Get("lack_of_luxury_warning_help_target_locked") : LM.Get("lack_of_army_warning_help_target_tooltip");
			UI.AddButton(LM.Get("lack_of_army_warning_help_target_text"), tooltip, "ShowTarget", true, disabled);
			UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowEffect");
			UI.AddCloseButton();
			UI.ShowDialog(false);
		}
		private bool FindTarget()
		{
			var targetCell = GC.City.Cells.Values.FirstOrDefault(x => x.IsExplored && !x.HasSociety
				&& x.HasTask("task_improvements_name")
				&& x.FindTask("task_improvements_name").ActivatedAbilities.Any(y => y.Name == "ability_houses_name"));
			_target = (targetCell != null) ? targetCell.ID : null;
			return (_target != null);
		}
		public void ShowTarget()
		{
			if (_target != null)
				UI.MoveCameraTo(GC.GetCell(_target));
		}
		private void RunEnd()
		{
			UI.DeleteEffect(this);
		}
	}
}
