/*
 * When the event ends it posts a notification that names ShowDialog, which opens the Stonehenge
 * dialog with "courier_europe" and "top" passed along.
 */
using UnityEngine;

namespace Events
{
	public class HistoryStonehenge : GameEvent
	{
		public override void End(){
			UI.AddNotification (this, "icon_world", "menu_gray", "ShowDialog", LM.Get("history_event_stonehenge_title"), true); 
		}
		public void ShowDialog(){
			UI.ShowDialog(LM.Get("history_event_stonehenge_title"), LM.Get ("history_event_stonehenge_text"), "courier_europe", "top");
		}
	}
}
