/*
 * End posts a regalia-icon notification bound to this instance and the method name ShowDialog,
 * which later shows the localized chiefdom title and text at the top.
 */
using UnityEngine;

namespace Events
{
    public class HistoryFirstEgyptChiefdom : GameEvent
    {
        public HistoryFirstEgyptChiefdom()
        {
        }

        public override void End()
        {
            UI.AddNotification(this, "icon_regalia", "menu_gray", "ShowDialog", LM.Get("history_event_first_egypt_chiefdom_title"), true);
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("history_event_first_egypt_chiefdom_title"), LM.Get("history_event_first_egypt_chiefdom_text"), "courier_primitive_egypt", "top");
        }
    }
}
