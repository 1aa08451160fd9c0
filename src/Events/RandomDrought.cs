/*
 * Runs a four-turn drought that cuts food output by 20 or 30 percent through an event modifier. It
 * ends with one extra turn of rain through EF.SetRain, unless PrepareDrought is running, in which
 * case it ends quietly.
 */
using Newtonsoft.Json;
using System;

namespace Events {
	public class RandomDrought : GameEvent {
		private bool _isEnded;
		private float _debuff;

		public override bool CanWeStart() {
			return !GC.Events["RandomSaharaRains"].IsRun;
		}

		public override void Begin() {
			Duration = 4;
			// A roll above 50 gives 20, otherwise 30, so the food multiplier becomes 0.8 or 0.7.
			_debuff = Global.Random(0, 101) > 50 ? 30 - 10 : 30;
			Global.EventModBonusSet(this, "food", 1F - (_debuff * 0.01F), "events");
			_isEnded = false;
			UI.AddEffect(this, "icon_spike", "menu_red", "ShowEvent", LM.Get("task_drought_title_start_text"));
			PlaySoundInQueue(EventSoundType.Negative);
			ShowEvent();
		}

		public override void Step() {
			Duration--;

			if (Duration <= 0 && GC.Events["PrepareDrought"].IsRun) {
				Global.EventModifierBonusRemove(this, "food");
				UI.DeleteEffect(this);
				_isEnded = true;
				UI.ExecuteInQueue(() => GC.NotifySubscribers());
				return;
			}

			if (Duration <= 0 && !_isEnded) {
				EF.SetRain(1);
				Global.EventModifierBonusRemove(this, "food");
				UI.DeleteEffect(this);
				PlaySoundInQueue(EventSoundType.Positive);
				UI.ShowDialog(LM.Get("task_drought_title_end_text"), LM.Get(GC.CurrentDynasty >= 1 ? "task_drought_end_after_dynasty_text" : "task_drought_end_before_dynasty_text", _debuff), "happy-4", "top");
				// Keeps the event alive one more step so the rain lasts a turn. The next Step
				// brings Duration to 0 and IsEnded then holds, after which End turns the rain off.
				Duration = 1;
				_isEnded = true;
			}
		}

		public override bool IsEnded() {
			return Duration <= 0 && _isEnded;
		}

		public override void End() {
			EF.SetRain(0);
		}

		public void ShowEvent() {
			UI.ShowDialog(LM.Get("task_drought_title_start_text"), LocalizationManager.Get("task_drought_text", _debuff > 25 ? LocalizationManager.Get("task_drought_force_max_text") : LocalizationManager.Get("task_drought_force_mid_text"), _debuff, Duration), "drought", "top");
		}
	}
}
