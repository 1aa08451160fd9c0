/*
 * Ending posts a notification tied to this instance and the string ShowDialog; that method shows
 * the localized title and text with the priests image at the top.
 */
using UnityEngine;

namespace Events
{
    public class HistoryCarelessRaur : GameEvent
    {
        public HistoryCarelessRaur()
        {
        }

        public override void End()
        {
            UI.AddNotification(this, "icon_mastaba", "menu_gray", "ShowDialog", LM.Get("history_event_careless_raur_title"), true);
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("history_event_careless_raur_title"), LM.Get("history_event_careless_raur_text"), "priests_offering_dead", "top");
        }
    }
}
