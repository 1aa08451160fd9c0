/*
 * End only posts a notification tied to this instance; the named ShowDialog then shows the
 * localized Akkad title and text with the Mesopotamia courier image.
 */
using UnityEngine;

namespace Events
{
    public class HistoryAkkadEmpire : GameEvent
    {
        public HistoryAkkadEmpire()
        {
        }

        public override void End()
        {
            UI.AddNotification(this, "icon_world", "menu_gray", "ShowDialog", LM.Get("history_event_akkad_empire_title"), true);
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("history_event_akkad_empire_title"), LM.Get("history_event_akkad_empire_text"), "courier_mesopotamia", "top");
        }
    }
}
