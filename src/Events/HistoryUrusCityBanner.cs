/*
 * When the event ends it posts a notification that names ShowDialog, which opens the Urus city
 * banner dialog with "courier_mesopotamia" and "top" passed along.
 */
using UnityEngine;

namespace Events
{
	public class HistoryUrusCityBanner : GameEvent
	{
		public override void End(){
			UI.AddNotification (this, "icon_world", "menu_gray", "ShowDialog", LM.Get("history_event_urus_city_banner_title"), true); 
		}
		public void ShowDialog(){
			UI.ShowDialog(LM.Get("history_event_urus_city_banner_title"), LM.Get ("history_event_urus_city_banner_text"), "courier_mesopotamia", "top");
		}
	}
}
