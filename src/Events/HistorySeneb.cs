/*
 * When the event ends it posts a notification that names ShowDialog, which opens the Seneb dialog
 * with the text formatted using _bonus (10).
 */
using UnityEngine;

namespace Events
{
	public class HistorySeneb : GameEvent
	{
		int _bonus = 10;

		public override void End(){
			UI.AddNotification (this, "icon_pyramids", "menu_gray", "ShowDialog", LM.Get("history_event_seneb_title"), true); 
		}
		public void ShowDialog(){
			UI.ShowDialog(LM.Get("history_event_seneb_title"), LM.Get ("history_event_seneb_text", _bonus), "seneb");
		}
	}
}
