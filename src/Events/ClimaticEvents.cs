/*
 * A chain of climate seasons. Each season applies food (and sometimes authority) multipliers
 * registered under the "events" source and adds a UI effect icon. On End it removes those bonuses,
 * keyed by the event instance, and starts the next season with GC.RunEvent. The order is
 * FirstDroughtSeason, FirstWetSeason, SecondDroughtSeason, SecondWetSeason, GreatDroughtSeason,
 * then WetSeasonEndless. Most seasons count a duration down in Step. The second drought, second
 * wet and great drought seasons also or instead wait on trial results, another event, or the turn
 * number.
 */
using UnityEngine;




namespace Events
{
	// 1. First Drought Season
	public class FirstDroughtSeason : GameEvent
	{
		/// <summary>
		/// Set in Begin and reused by ShowDialog, so the dialog must not be opened before Begin
		/// runs.
		/// </summary>
		private string _title;

		private int _duration;

		/// <summary>
		/// Percent penalty: 10 gives a food multiplier of 1 - 0.01 * 10 = 0.9.
		/// </summary>
		private int _debuff = 10;

		public override void Begin()
		{
			_duration = 75;
			_title = LM.Get("climatic_event_first_drought_season_title");
			Global.EventModBonusSet(this, "food", 1f - 0.01f * _debuff, "events");

			// The effect is given the name of this class's ShowDialog method as its action, so
			// renaming that method breaks the link.
			UI.AddEffect(this, "icon_spike", "menu_red", "ShowDialog", _title);
			// Unlike the later seasons, this one plays no sound and opens no dialog when it
			// begins.
			UI.HideTooltipForEffect(this);
		}

		public void ShowDialog()
		{
			UI.ShowDialog(_title, LM.Get("climatic_event_first_drought_season_text", _debuff), "drought_minor", "top");
		}

		public override void Step()
		{
			// Starting from 75, the counter reaches 0 after 75 Step calls, and then IsEnded
			// reports true.
			_duration--;
		}

		public override bool IsEnded()
		{
			return _duration < 1;
		}

		public override void End()
		{
			UI.DeleteEffect(this);
			// Bonuses are removed by event and resource key, so every key set in Begin needs a
			// matching removal here.
			Global.EventModifierBonusRemove(this, "food");
			UI.AddNotification(this, "icon_spike", "menu_green", string.Empty, LM.Get("drought_season_completed"));
			GC.RunEvent("FirstWetSeason");
		}
	}


	// 2. First Wet Season
	public class FirstWetSeason : GameEvent
	{
		private string _title;

		private int _duration;

		private int _foodBuff = 5;

		private int _maatBuff = 5;

		public override void Begin()
		{
			_duration = 75;
			_title = LM.Get("climatic_event_first_wet_season_title");

			// With both buffs at 5, food and authority each get a multiplier of 1.05.
			Global.EventModBonusSet(this, "food", 1f + 0.01f * _foodBuff, "events");
			Global.EventModBonusSet(this, "authority", 1f + 0.01f * _maatBuff, "events");

			UI.AddEffect(this, "icon_spike", "menu_green", "ShowDialog", _title);
			PlaySoundInQueue(EventSoundType.Popup);
			ShowDialog();
		}

		public void ShowDialog()
		{
			UI.ShowDialog(_title, LM.Get("climatic_event_first_wet_season_text", _foodBuff, _maatBuff), "humifying_minor", "top");
		}

		public override void Step()
		{
			_duration--;
		}

		public override bool IsEnded()
		{
			return _duration < 1;
		}

		public override void End()
		{
			UI.DeleteEffect(this);
			Global.EventModifierBonusRemove(this, "food");
			Global.EventModifierBonusRemove(this, "authority");

			UI.AddNotification(this, "icon_spike", "menu_red", string.Empty, LM.Get("wet_season_completed"));
			// This wet season hands over to the second drought, not the great one.
			GC.RunEvent("SecondDroughtSeason");
		}
	}


	// 3. Great Drought Season
	public class GreatDroughtSeason : GameEvent
	{
		private string _title;

		/// <summary>
		/// A 20 percent penalty gives a food multiplier of 0.8.
		/// </summary>
		private int _debuff = 20;

		public override void Begin()
		{
			_title = LM.Get("climatic_event_great_drought_season_title");
			Global.EventModBonusSet(this, "food", 1f - 0.01f * _debuff, "events");

			UI.AddEffect(this, "icon_spike", "menu_red", "ShowDialog", _title);
			PlaySoundInQueue(EventSoundType.Popup);
			ShowDialog();
		}

		public void ShowDialog()
		{
			UI.ShowDialog(_title, LM.Get("climatic_event_great_drought_season_text", _debuff), "drought_great", "top");
		}

		/// <summary>
		/// No duration and no Step override: the end depends only on GC.Turn.
		/// </summary>
		public override bool IsEnded()
		{
			// This ends on turn 302, or on the first check after it if the event is still
			// running then.
			return GC.Turn >= 302;
		}

		public override void End()
		{
			Global.EventModifierBonusRemove(this, "food");
			// Last link of the chain, leading to the endless wet season.
			GC.RunEvent("WetSeasonEndless");
		}
	}


	// 4. Second Drought Season
	public class SecondDroughtSeason : GameEvent
	{
		private string _title;

		private int _duration;

		private int _debuff = 10;

		public override void Begin()
		{
			_duration = 50;
			_title = LM.Get("climatic_event_second_drought_season_title");
			Global.EventModBonusSet(this, "food", 1f - 0.01f * _debuff, "events");

			UI.AddEffect(this, "icon_spike", "menu_red", "ShowDialog", _title);
			PlaySoundInQueue(EventSoundType.Popup);
			ShowDialog();
		}

		public void ShowDialog()
		{
			UI.ShowDialog(_title, LM.Get("climatic_event_second_drought_season_text", _debuff), "drought_minor", "top");
		}

		public override bool IsEnded()
		{
			// A non-empty value for trial_finish_5 means that trial is finished. While it is
			// empty, the season never ends, and Step keeps driving _duration below zero.
			var status = GC.Events["globals"].Get<string>("trial_finish_5");
			var isTrialsEnded = (!string.IsNullOrEmpty(status));

			if (isTrialsEnded)
			{
				// When the trial is finished with any status other than "fail", a positive
				// duration is cut to 0, so the season ends at once. With "fail", the remaining
				// countdown must still run out, for example 20 more steps if _duration is 20. A
				// negative duration is clamped to 0.
				if ((status != "fail" && _duration > 0) || (_duration < 0))
				{
					_duration = 0;
				}
			}

			return (_duration <= 0 && isTrialsEnded);
		}

		public override void Step()
		{
			_duration--;
		}

		public override void End()
		{
			UI.DeleteEffect(this);
			Global.EventModifierBonusRemove(this, "food");

			UI.AddNotification(this, "icon_spike", "menu_green", string.Empty, LM.Get("drought_season_completed"));
			GC.RunEvent("SecondWetSeason");
		}
	}


	// 5. Second Wet Season
	public class SecondWetSeason : GameEvent
	{
		private string _title;

		private int _duration;

		private int _foodBuff = 5;

		private int _maatBuff = 5;

		public override void Begin()
		{
			// 88 steps, but the season can outlast this: it also waits for the PrepareDrought
			// event.
			_duration = 88;
			_title = LM.Get("climatic_event_second_wet_season_title");

			Global.EventModBonusSet(this, "food", 1f + 0.01f * _foodBuff, "events");
			Global.EventModBonusSet(this, "authority", 1f + 0.01f * _maatBuff, "events");

			UI.AddEffect(this, "icon_spike", "menu_green", "ShowDialog", _title);
			PlaySoundInQueue(EventSoundType.Popup);
			ShowDialog();
		}

		public void ShowDialog()
		{
			UI.ShowDialog(_title, LM.Get("climatic_event_second_wet_season_text", _foodBuff, _maatBuff), "humifying_minor", "top");
		}

		public override void Step()
		{
			_duration--;
		}

		public override bool IsEnded()
		{
			// Both conditions are required, so a countdown at 0 still waits until PrepareDrought
			// has ended.
			return _duration < 1 && GC.Events["PrepareDrought"].IsEnd;
		}

		public override void End()
		{
			UI.DeleteEffect(this);
			Global.EventModifierBonusRemove(this, "food");
			Global.EventModifierBonusRemove(this, "authority");

			UI.AddNotification(this, "icon_spike", "menu_red", string.Empty, LM.Get("wet_season_completed"));
			GC.RunEvent("GreatDroughtSeason");
		}
	}
}
