/*
 * When the event ends it posts a notification that names ShowDialog, which opens the triple-tomb
 * dialog with "priests_offering_dead" and "top" passed along.
 */
using UnityEngine;

namespace Events
{
	public class HistoryTombTri : GameEvent
	{	
		public override void End(){
			UI.AddNotification (this, "icon_mastaba", "menu_gray", "ShowDialog", LM.Get("history_event_tomb_tri_title"), true); 
		}
		public void ShowDialog(){
			UI.ShowDialog(LM.Get("history_event_tomb_tri_title"), LM.Get ("history_event_tomb_tri_text"), "priests_offering_dead", "top");
		}
	}
}
