/*
 * End removes a population modifier of 10 from Egypt's ED11 and ED12 cells, the same amount
 * HistoryLowerNubiaGoldenAge adds, and posts a notification naming both regions.
 */
using UnityEngine;

namespace Events
{
    public class HistoryLowerNubiaRaids : GameEvent
    {
        private string _targetLands;

        public HistoryLowerNubiaRaids()
        {
        }

        public override void End()
        {
            // Combined as ED11's title, a comma and a space, then ED12's title.
            _targetLands = LM.Get(GC.Regions["ED11"].Title) + ", " + LM.Get(GC.Regions["ED12"].Title);
            GC.Egypt.Cells["ED11"].RemovePopulationModifier(10);
            GC.Egypt.Cells["ED12"].RemovePopulationModifier(10);
            UI.AddNotification(this, "icon_world", "menu_gray", "ShowDialog", LM.Get("history_event_lower_nubia_raids_title"), true);
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("history_event_lower_nubia_raids_title"), LM.Get("history_event_lower_nubia_raids_text", _targetLands), "courier_primitive_egypt", "top");
        }
    }
}
