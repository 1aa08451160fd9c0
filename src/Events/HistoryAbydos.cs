/*
 * When the event ends it posts a notification bound to this instance, naming ShowDialog as a
 * string; that method shows the localized Abydos title and text.
 */
using UnityEngine;

namespace Events
{
    public class HistoryAbydos : GameEvent
    {
        public HistoryAbydos()
        {
        }

        public override void End()
        {
            UI.AddNotification(this, "icon_mastaba", "menu_gray", "ShowDialog", LM.Get("history_event_abydos_title"), true);
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("history_event_abydos_title"), LM.Get("history_event_abydos_text"), "priests_offering_dead", "top");
        }
    }
}
