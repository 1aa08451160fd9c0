/*
 * Offers a golden-age choice whenever some city cell has an improvement task assigned. Work grants
 * a flat _bonus to six resources for two turns, or three with the Ptah start cult, and End clears
 * it. Praise adds a one-off authority payment and ends the event. If the player has picked neither
 * by the first Step, Step picks one at random, and the _work and _praise flags make sure this
 * happens only once.
 */
using System.Linq;
using UnityEngine;

namespace Events {
	public class RandomGoldenAge : GameEvent {
		private bool _praise;
		private bool _work;
		private string _icon;
		private int _bonus;
		private int _maatBonus;

		public override bool Good() {
			return true;
		}

		public override bool CanWeStart() {
			return GC.City.Cells.Values.Any(x => x.AssignedTasks.Any(task => task.IsImprovement));
		}

		public override void Begin() {
			Duration = 1;
			_praise = false;
			_work = false;
			// Both payouts are fixed at Begin: a worker food cost of 7 gives ceil(3.5) = 4 per
			// resource, and a max cult cost of 10 gives 25 authority.
			_bonus = Mathf.CeilToInt(0.5F * GC.WorkerFoodCost);
			_maatBonus = Mathf.CeilToInt(2.5F * GC.GetMaxMaatCultCost());
			_icon = "icon_djed";
			if (Global.SelectedStartBonusCult == "Ptah") {
				_icon = "icon_ptah";
			}

			UI.AddEffect(this, _icon, "menu_green", "ShowEvent", LM.Get("random_golden_age_title"));
			PlaySoundInQueue(EventSoundType.Positive);
			ShowEvent();
		}

		public override void Step() {
			Duration--;
			// Step decrements first, so a random Work still ends with Duration 2 or 3; Random(0,
			// 2) runs Work on 1 and Praise otherwise.
			if (!_praise && !_work) {
				var choice = Global.Random(0, 2);
				if (choice == 1) {
					Work();
				}
				else {
					Praise();
				}
			}
		}

		public override void End() {
			if (_work) {
				// Setting each absolute bonus back to 0 undoes the six bonuses set in Work.
				Global.AbsolutBonusSet(this, "food", 0F, "events");
				Global.AbsolutBonusSet(this, "production", 0F, "events");
				Global.AbsolutBonusSet(this, "culture", 0F, "events");
				Global.AbsolutBonusSet(this, "authority", 0F, "events");
				Global.AbsolutBonusSet(this, "luxury", 0F, "events");
				Global.AbsolutBonusSet(this, "army", 0F, "events");
				UI.DeleteEffect(this);
				UI.AddNotification(this, _icon, "menu_gray", "ShowNotification", LM.Get("random_golden_age_result_title"));
			}
		}

		public void ShowNotification() {
			UI.ShowDialog(LM.Get("random_golden_age_result_title"), LM.Get("random_golden_age_result1", _bonus), "village_egyptian", "top");
		}

		public void Work() {
			Global.AbsolutBonusSet(this, "food", _bonus, "events");
			Global.AbsolutBonusSet(this, "production", _bonus, "events");
			Global.AbsolutBonusSet(this, "culture", _bonus, "events");
			Global.AbsolutBonusSet(this, "authority", _bonus, "events");
			Global.AbsolutBonusSet(this, "luxury", _bonus, "events");
			Global.AbsolutBonusSet(this, "army", _bonus, "events");
			// Swaps the choice effect for one that reopens ShowEffect while the bonus lasts.
			UI.DeleteEffect(this);
			_work = true;
			Duration = 2;
			if (Global.SelectedStartBonusCult == "Ptah") {
				Duration = 3;
			}

			UI.AddEffect(this, "icon_djed", "menu_green", "ShowEffect", LM.Get("random_golden_age_button_title1"));
			PlaySoundInQueue(EventSoundType.Positive);
			ShowEffect();
		}

		public void Praise() {
			GC.ResourcesContext["authority"].Count += _maatBonus;
			UI.DeleteEffect(this);
			_praise = true;
			// Duration 0 ends the event, and End then does nothing because _work is false.
			Duration = 0;
			PlaySoundInQueue(EventSoundType.Positive);
			UI.ShowDialog(LM.Get("random_golden_age_button_title2"), LM.Get("random_golden_age_result2", _maatBonus), "king_praise", "top");
		}

		public void ShowEvent() {
			UI.CreateDialog(this, LM.Get("random_golden_age_title"), LM.Get("random_golden_age_text", Duration), "happy-4", "top");
			if (Global.SelectedStartBonusCult == "Ptah") {
				// Ptah players see the Work button in magenta, with the three-turn duration in its
				// tooltip.
				UI.AddButton("<color=magenta>" + LM.Get("random_golden_age_button_title1") + "</color>",
					LM.Get("random_golden_age_button_tooltip1_1", _bonus, 3), "Work");
			}
			else {
				UI.AddButton(LM.Get("random_golden_age_button_title1"),
					LM.Get("random_golden_age_button_tooltip1", _bonus, 2), "Work");
			}

			UI.AddButton(LM.Get("random_golden_age_button_title2"),
				LM.Get("random_golden_age_button_tooltip2", _maatBonus), "Praise");
			UI.AddCloseButton();
			UI.ShowDialog(false);
		}

		public void ShowEffect() {
			if (Global.SelectedStartBonusCult == "Ptah") {
				UI.ShowDialog(LM.Get("random_golden_age_button_title1"), LM.Get("random_golden_age_effect_text1_1", Duration, _bonus),
					"village_egyptian", "top");
			}
			else {
				UI.ShowDialog(LM.Get("random_golden_age_button_title1"), LM.Get("random_golden_age_effect_text1", Duration, _bonus),
					"village_egyptian", "top");
			}
		}
	}
}
