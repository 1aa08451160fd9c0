using UnityEngine;

namespace Events
{
    /// <summary>
    /// End posts a world-icon notification naming ShowDialog, which then shows the localized Minoan
    /// title and text with the Europe courier image at the top.
    /// </summary>
    public class HistoryMinoanPeriod : GameEvent
    {
        public HistoryMinoanPeriod()
        {
        }

        public override void End()
        {
            UI.AddNotification(this, "icon_world", "menu_gray", "ShowDialog", LM.Get("history_event_minoan_period_title"), true);
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("history_event_minoan_period_title"), LM.Get("history_event_minoan_period_text"), "courier_europe", "top");
        }
    }
}
