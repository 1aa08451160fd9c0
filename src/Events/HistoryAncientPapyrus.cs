/*
 * End posts a pyramid-icon notification bound to this instance and the method name ShowDialog,
 * which then opens the localized papyrus title and text dialog.
 */
using UnityEngine;

namespace Events
{
    public class HistoryAncientPapyrus : GameEvent
    {
        public HistoryAncientPapyrus()
        {
        }

        public override void End()
        {
            UI.AddNotification(this, "icon_pyramids", "menu_gray", "ShowDialog", LM.Get("history_event_ancient_papyrus_title"), true);
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("history_event_ancient_papyrus_title"), LM.Get("history_event_ancient_papyrus_text"), "pyramids_building", "top");
        }
    }
}
