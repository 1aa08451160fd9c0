/*
 * Ending posts a world notification tied to this instance and to ShowDialog by name; ShowDialog
 * then shows the localized Indus city title and text.
 */
using UnityEngine;

namespace Events
{
    public class HistoryGreatIndusCity : GameEvent
    {
        public HistoryGreatIndusCity()
        {
        }

        public override void End()
        {
            UI.AddNotification(this, "icon_world", "menu_gray", "ShowDialog", LM.Get("history_event_great_indus_city_title"), true);
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("history_event_great_indus_city_title"), LM.Get("history_event_great_indus_city_text"), "courier_mesopotamia", "top");
        }
    }
}
