/*
 * Tracks starvation. Update checks stored food plus production against zero and adds or removes an
 * effect icon when that changes, while Step removes a turn-scaled number of people for each step
 * spent starving. The effect dialog links to help that locates a grain, flax or pasture field, and
 * to the AncestorsOblivion event. The event never ends on its own.
 */
using System.Linq;
using UnityEngine;

namespace Events
{
	public class GeneralStarving : GameEventWithUtils
	{
		private int _deadResult;
		private bool _starving;
		private string _gardenTarget;
		private string _pastureTarget;

		public override void Update()
		{
			// Stored food plus this turn's production must not drop below zero; for example, 10
			// stored with -12 production counts as starving.
			bool wellFed = GC.ResourcesContext["food"].Count + GC.ResourcesContext["food"].Production >= 0;

			if (_starving)
			{
				if (wellFed)
				{
					UI.DeleteEffect(this);
				}
			}
			else
			{
				if (!wellFed)
				{
					UpdateDeadResult();
					UI.AddEffect(this, "icon_egyptian_man", "menu_red", "ShowDialog", LM.Get("general_starving_title"));
				}
			}
			// Saved after the branches so that they see the previous state and react only to a
			// change.
			_starving = !wellFed;
		}
		public override void Step()
		{
			if (_starving)
			{
				UpdateDeadResult();
				GC.Population -= _deadResult;
				UI.AddNotification(this, "icon_egyptian_man", "menu_red", string.Empty, LM.Get("general_starving_title"));
			}
		}
		public override bool IsEnded()
		{
			return false;
		}
		private void UpdateDeadResult()
		{
			// Integer division: turn 250 gives 1 + 2 = 3 deaths per step.
			_deadResult = (1 + GC.Turn / 100);
		}
		public void ShowDialog()
		{
			// The loss is shown as a negative number.
			UI.CreateDialog(this, LM.Get("general_starving_title"), LM.Get("general_starving_descr", (-_deadResult)), Global.GetUnhappyFresco());
			UI.AddButton(LM.Get("quest_button_help_text"), LM.Get("quest_button_help_tooltip"), "ShowHelp");
			var p = (AncestorsOblivion)GC.Events["AncestorsOblivion"];
			// The button is disabled while AncestorsOblivion cannot start.
			UI.AddButton(LM.Get("event_ancestors_oblivion_button_start_text"), p.GetButtonTooltipText(), "RunAncestorsOblivion", true, !p.CanWeStart());
			UI.AddCloseButton();
			UI.ShowDialog(false);
		}
		public void RunAncestorsOblivion()
		{
			GC.RunEvent("AncestorsOblivion");
		}
		public void ShowHelp()
		{
			UI.CreateDialog(this, LM.Get("lack_of_food_warning_help_title"), LM.Get("lack_of_food_warning_help_text"), "harvest");

			// Each search stores the found cell ID for the matching Show method, and its button is
			// disabled when no cell qualifies.
			bool disabled = !FindGardenTarget();
			string tooltip = disabled ? LM.Get("lack_of_luxury_warning_help_target_locked") : LM.Get("lack_of_food_warning_help_garden_tooltip");
			UI.AddButton(LM.Get("lack_of_food_warning_help_garden_text"), tooltip, "ShowGarden", true, disabled);

			disabled = !FindPastureTarget();
			tooltip = disabled ? LM.Get("lack_of_luxury_warning_help_target_locked") : LM.Get("lack_of_food_warning_help_pasture_tooltip");
			UI.AddButton(LM.Get("lack_of_food_warning_help_pasture_text"), tooltip, "ShowPasture", true, disabled);

			UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowDialog");
			UI.AddCloseButton();
			UI.ShowDialog(false);
		}
		private bool FindGardenTarget()
		{
			// Picks the first explored city cell without a society whose improvements task has an
			// active grain or flax field ability.
			var targetCell = GC.City.Cells.Values.FirstOrDefault(x => x.IsExplored && !x.HasSociety
				&& x.HasTask("task_improvements_name")
				&& x.FindTask("task_improvements_name").ActivatedAbilities.Any(y => y.Name == "ability_field_grain_name" || y.Name == "ability_field_flax_name"));
			_gardenTarget = (targetCell != null) ? targetCell.ID : null;
			return (_gardenTarget != null);
		}
		public void ShowGarden()
		{
			if (_gardenTarget != null)
				UI.MoveCameraTo(GC.GetCell(_gardenTarget));
		}
		private bool FindPastureTarget()
		{
			var targetCell = GC.City.Cells.Values.FirstOrDefault(x => x.IsExplored && !x.HasSociety
				&& x.HasTask("task_improvements_name")
				&& x.FindTask("task_improvements_name").ActivatedAbilities.Any(y => y.Name == "ability_pasture_name"));
			_pastureTarget = (targetCell != null) ? targetCell.ID : null;
			return (_pastureTarget != null);
		}
		public void ShowPasture()
		{
			if (_pastureTarget != null)
				UI.MoveCameraTo(GC.GetCell(_pastureTarget));
		}
	}
}
