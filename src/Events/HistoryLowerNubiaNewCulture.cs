/*
 * End adds a population modifier of 20 to Egypt's ED11 and ED12 cells and joins both regions'
 * titles into _targetLands, which ShowDialog formats into its text.
 */
using UnityEngine;

namespace Events
{
    public class HistoryLowerNubiaNewCulture : GameEvent
    {
        private string _targetLands;

        public HistoryLowerNubiaNewCulture()
        {
        }

        public override void End()
        {
            // Joined as first title, comma, space, second title; null before End runs.
            _targetLands = LM.Get(GC.Regions["ED11"].Title) + ", " + LM.Get(GC.Regions["ED12"].Title);
            GC.Egypt.Cells["ED11"].AddPopulationModifier(20);
            GC.Egypt.Cells["ED12"].AddPopulationModifier(20);
            UI.AddNotification(this, "icon_world", "menu_gray", "ShowDialog", LM.Get("history_event_lower_nubia_new_culture_title"), true);
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("history_event_lower_nubia_new_culture_title"), LM.Get("history_event_lower_nubia_new_culture_text", _targetLands), "courier_egypt", "top");
        }
    }
}
