using UnityEngine;

namespace Events
{
    /// <summary>
    /// End posts a walls-icon notification bound to this instance and the method name ShowDialog,
    /// which shows the localized sacrifice title and text with the cult image on the left.
    /// </summary>
    public class HistoryHumanSacrifice : GameEvent
    {
        public HistoryHumanSacrifice()
        {
        }

        public override void End()
        {
            UI.AddNotification(this, "icon_walls", "menu_gray", "ShowDialog", LM.Get("history_event_human_sacrifice_title"), true);
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("history_event_human_sacrifice_title"), LM.Get("history_event_human_sacrifice_text"), "cult_horus", "left");
        }
    }
}
