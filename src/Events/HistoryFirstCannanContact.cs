/*
 * Ending posts a world-icon notification that carries this instance and the string ShowDialog;
 * that method then opens the localized first-contact title and text dialog.
 */
using UnityEngine;

namespace Events
{
    public class HistoryFirstCannanContact : GameEvent
    {
        public HistoryFirstCannanContact()
        {
        }

        public override void End()
        {
            UI.AddNotification(this, "icon_world", "menu_gray", "ShowDialog", LM.Get("history_event_first_cannan_contact_title"), true);
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("history_event_first_cannan_contact_title"), LM.Get("history_event_first_cannan_contact_text"), "courier_primitive_mesopotamia", "top");
        }
    }
}
