using UnityEngine;

namespace Events
{
    /// <summary>
    /// Ending posts a falcon-icon notification naming ShowDialog; unlike most sibling events, that
    /// dialog places its cult image on the left rather than at the top.
    /// </summary>
    public class HistoryHorusAndSethMyth : GameEvent
    {
        public HistoryHorusAndSethMyth()
        {
        }

        public override void End()
        {
            UI.AddNotification(this, "icon_falcon", "menu_gray", "ShowDialog", LM.Get("history_event_history_horus_and_seth_myth_title"), true);
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("history_event_history_horus_and_seth_myth_title"), LM.Get("history_event_history_horus_and_seth_myth_text"), "cult_horus", "left");
        }
    }
}
