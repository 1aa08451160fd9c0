/*
 * On end a walls-icon notification is posted with this instance and the method name ShowDialog,
 * which shows the localized colossus title and text dialog.
 */
using UnityEngine;

namespace Events
{
    public class HistoryCoptColossus : GameEvent
    {
        public HistoryCoptColossus()
        {
        }

        public override void End()
        {
            UI.AddNotification(this, "icon_walls", "menu_gray", "ShowDialog", LM.Get("history_event_copt_colossus_title"), true);
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("history_event_copt_colossus_title"), LM.Get("history_event_copt_colossus_text"), "courier_primitive_egypt", "top");
        }
    }
}
