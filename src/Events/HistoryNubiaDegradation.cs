using UnityEngine;

namespace Events
{
    /// <summary>
    /// End removes a population modifier of 20 from Egypt's ED11 and ED12 cells, the same amount
    /// HistoryLowerNubiaNewCulture adds, and posts a notification listing both regions.
    /// </summary>
    public class HistoryNubiaDegradation : GameEvent
    {
        private string _targetLands;

        public HistoryNubiaDegradation()
        {
        }

        public override void End()
        {
            // Built as ED11's title, a comma and a space, then ED12's title; null before End.
            _targetLands = LM.Get(GC.Regions["ED11"].Title) + ", " + LM.Get(GC.Regions["ED12"].Title);
            GC.Egypt.Cells["ED11"].RemovePopulationModifier(20);
            GC.Egypt.Cells["ED12"].RemovePopulationModifier(20);
            UI.AddNotification(this, "icon_world", "menu_gray", "ShowDialog", LM.Get("history_event_nubia_degradation_title"), true);
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("history_event_nubia_degradation_title"), LM.Get("history_event_nubia_degradation_text", _targetLands), "courier_egypt", "top");
        }
    }
}
