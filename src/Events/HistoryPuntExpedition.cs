using UnityEngine;

namespace Events
{
    /// <summary>
    /// On end a world notification carries this instance and the string ShowDialog, which later
    /// shows the localized Punt expedition title and text with the caravan image.
    /// </summary>
    public class HistoryPuntExpedition : GameEvent
    {
        public HistoryPuntExpedition()
        {
        }

        public override void End()
        {
            UI.AddNotification(this, "icon_world", "menu_gray", "ShowDialog", LM.Get("history_event_punt_expedition_title"), true);
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("history_event_punt_expedition_title"), LM.Get("history_event_punt_expedition_text"), "caravan-egyptian-1", "top");
        }
    }
}
