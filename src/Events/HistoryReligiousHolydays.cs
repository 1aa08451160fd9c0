using UnityEngine;

namespace Events
{
    /// <summary>
    /// End posts a walls-icon notification tied to this instance and ShowDialog by name; that
    /// method shows the localized holidays title and text with the procession image.
    /// </summary>
    public class HistoryReligiousHolydays : GameEvent
    {
        public HistoryReligiousHolydays()
        {
        }

        public override void End()
        {
            UI.AddNotification(this, "icon_walls", "menu_gray", "ShowDialog", LM.Get("history_event_religious_holydays_title"), true);
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("history_event_religious_holydays_title"), LM.Get("history_event_religious_holydays_text"), "priests_procession", "top");
        }
    }
}
