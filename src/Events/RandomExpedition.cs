/*
 * Rolls one of five expedition outcomes in Begin and keeps it in _choice, which every other method
 * branches on. Outcomes 2 and 3 pay resources at once. Outcomes 1, 4 and 5 apply a timed modifier
 * that End undoes and that ShowEvent and ShowResult describe. Only outcome 5 is harmful, which is
 * what Good reports.
 */
using UnityEngine;

namespace Events {
	public class RandomExpedition : GameEvent {
		private int _choice;
		private readonly string _calsatro = "caravan-egyptian-1";

		public override bool Good() {
			return _choice != 5;
		}

		public override void Begin() {
			// While QuestSinaiCopper is running, outcome 1 is left out of the roll.
			_choice = GC.Events["QuestSinaiCopper"].IsRun ? Global.Random(2, 6) : Global.Random(1, 6);
			if (_choice == 1) {
				Duration = 5;
				// Production multiplier 1.2, shown to the player as 20 percent; End sets it back
				// to 1.
				Global.EventModBonusSet(this, "production", 1.20F, "events");
				UI.AddEffect(this, "icon_hammer", "menu_green", "ShowEvent", LM.Get("random_expedition_tooltip"));
				PlaySoundInQueue(EventSoundType.Positive);
				UI.ShowDialog(LM.Get("random_expedition_title"), LM.Get("random_expedition_text1", Duration, 20), _calsatro, "top");
			}

			if (_choice == 2) {
				// A fifth of the worker food cost rounded up: a cost of 12 gives 2.4, so the
				// player gets 3 of each resource.
				var resource = Mathf.CeilToInt(0.2F * GC.WorkerFoodCost);
				GC.ResourcesContext["production"].Count += resource;
				GC.ResourcesContext["luxury"].Count += resource;
				PlaySoundInQueue(EventSoundType.Positive);
				UI.ShowDialog(LM.Get("random_expedition_title"), LM.Get("random_expedition_text2", resource, resource), _calsatro, "top");
			}

			if (_choice == 3) {
				GC.Population++;
				var amount = Mathf.CeilToInt(0.2F * GC.WorkerFoodCost);
				GC.ResourcesContext["luxury"].Count += amount;
				PlaySoundInQueue(EventSoundType.Positive);
				UI.ShowDialog(LM.Get("random_expedition_title"), LM.Get("random_expedition_text3", 1, amount), _calsatro, "top");
			}

			if (_choice == 4) {
				Duration = 10;
				// End passes the same 30 to the Remove calls, so both discounts are taken off with
				// matching values.
				Global.AddWonderDiscountModifier(30);
				Global.AddTempleCostDiscount(30);
				UI.AddEffect(this, "icon_hammer", "menu_green", "ShowEvent", LM.Get("random_expedition_tooltip_4"));
				PlaySoundInQueue(EventSoundType.Positive);
				UI.ShowDialog(LM.Get("random_expedition_title"), LM.Get("random_expedition_text4", Duration, 30), _calsatro, "top");
			}

			if (_choice == 5) {
				Duration = 5;
				// Authority multiplier 0.6, described as a 40 percent loss in the dialogs; End
				// restores 1.
				Global.EventModBonusSet(this, "authority", 0.6F, "events");
				UI.AddEffect(this, "icon_maat", "menu_red", "ShowEvent", LM.Get("random_expedition_tooltip_5"));
				PlaySoundInQueue(EventSoundType.Negative);
				ShowEvent();
			}
		}

		public override void Step() {
			Duration--;
		}

		public override void End() {
			if (_choice == 1) {
				Global.EventModBonusSet(this, "production", 1F, "events");
				UI.AddNotification(this, "icon_hammer", "menu_red", "ShowResult", LM.Get("random_expedition_notification_tooltip"));
			}

			if (_choice == 4) {
				Global.RemoveWonderDiscountModifier(30);
				Global.RemoveTempleCostDiscount(30);
				UI.AddNotification(this, "icon_hammer", "menu_red", "ShowResult", LM.Get("random_expedition_notification_tooltip_4"));
			}

			if (_choice == 5) {
				Global.EventModBonusSet(this, "authority", 1F, "events");
				// Outcome 5 shows its result dialog at once, while outcomes 1 and 4 leave a
				// notification whose button opens ShowResult.
				ShowResult();
			}
		}

		public void ShowEvent() {
			if (_choice == 1) {
				UI.ShowDialog(LM.Get("random_expedition_effect_title1"), LM.Get("random_expedition_effect_text1", Duration, 20), _calsatro, "top");
			}

			if (_choice == 4) {
				UI.ShowDialog(LM.Get("random_expedition_effect_title4"), LM.Get("random_expedition_effect_text4", Duration, 30), _calsatro, "top");
			}

			if (_choice == 5) {
				UI.ShowDialog(LM.Get("random_expedition_title_5"), LM.Get("random_expedition_effect_text5", Duration, 40), "cruel_desert", "top");
			}
		}

		public void ShowResult() {
			if (_choice == 1) {
				UI.ShowDialog(LM.Get("random_expedition_effect_title1"), LM.Get("random_expedition_effect_result1", 20), _calsatro, "top");
			}

			if (_choice == 4) {
				UI.ShowDialog(LM.Get("random_expedition_effect_title4"), LM.Get("random_expedition_effect_result4", 30), _calsatro, "top");
			}

			if (_choice == 5) {
				PlaySoundInQueue(EventSoundType.Positive);
				UI.ShowDialog(LM.Get("random_expedition_title_5"), LM.Get("random_expedition_effect_result5", 40), "cruel_desert", "top");
			}
		}
	}
}
