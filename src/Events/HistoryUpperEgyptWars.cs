/*
 * When the event ends it raises population by one, or up to five if lower, queues a positive
 * sound, and opens its dialog at once.
 */
using UnityEngine;
using System;

namespace Events
{
	public class HistoryUpperEgyptWars : GameEvent
	{
		int _bonus = 1;
		public override void End(){
			// For example, a population of 2 gives _bonus 3, which brings it to 5.
			if (GC.Population < 5) {
				_bonus = 5 - GC.Population;
			}
			GC.Population += _bonus;
			PlaySoundInQueue (EventSoundType.Positive, true);
			ShowDialog();
		}
		public void ShowDialog(){
			UI.ShowDialog(LM.Get("history_event_upper_egypt_wars_title"), LM.Get ("history_event_upper_egypt_wars_text", _bonus), "refugees", "top");
		}
	}
}
