/*
 * When the event ends it adds 1000 to the culture count, then posts a notification that names
 * ShowDialog, whose text is formatted with that same bonus.
 */
using UnityEngine;
using System;

namespace Events
{
	public class HistoryYellowImperior : GameEvent
	{
		int _bonus = 1000;

		public override void End(){
			GC.ResourcesContext["culture"].Count += _bonus;
			UI.AddNotification (this, "icon_world", "menu_gray", "ShowDialog", LM.Get("history_event_yellow_imperior_title"), true); 
		}
		public void ShowDialog(){
			UI.ShowDialog(LM.Get("history_event_yellow_imperior_title"), LM.Get ("history_event_yellow_imperior_text", _bonus), "yellow_emperor");
		}
	}
}
