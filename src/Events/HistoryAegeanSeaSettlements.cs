/*
 * Ending the event posts a world-icon notification carrying this instance and the string
 * ShowDialog, which a rename of that method would not update; ShowDialog shows the localized text.
 */
using UnityEngine;

namespace Events
{
    public class HistoryAegeanSeaSettlements : GameEvent
    {
        public HistoryAegeanSeaSettlements()
        {
        }

        public override void End()
        {
            UI.AddNotification(this, "icon_world", "menu_gray", "ShowDialog", LM.Get("history_event_aegean_sea_settlements_title"), true);
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("history_event_aegean_sea_settlements_title"), LM.Get("history_event_aegean_sea_settlements_text"), "courier_europe", "top");
        }
    }
}
