/*
 * End adds a population modifier of 10 to each of Egypt's ED11 and ED12 cells and joins both
 * regions' titles into _targetLands for the dialog shown from the notification.
 */
using UnityEngine;

namespace Events
{
    public class HistoryLowerNubiaGoldenAge : GameEvent
    {
        private string _targetLands;

        public HistoryLowerNubiaGoldenAge()
        {
        }

        public override void End()
        {
            // Titles are joined with a comma and a space, so two titles A and B become A, B.
            _targetLands = LM.Get(GC.Regions["ED11"].Title) + ", " + LM.Get(GC.Regions["ED12"].Title);
            GC.Egypt.Cells["ED11"].AddPopulationModifier(10);
            GC.Egypt.Cells["ED12"].AddPopulationModifier(10);
            UI.AddNotification(this, "icon_world", "menu_gray", "ShowDialog", LM.Get("history_event_lower_nubia_golden_age_title"), true);
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("history_event_lower_nubia_golden_age_title"), LM.Get("history_event_lower_nubia_golden_age_text", _targetLands), "courier_primitive_egypt", "top");
        }
    }
}
