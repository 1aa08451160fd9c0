using UnityEngine;

namespace Events
{
    /// <summary>
    /// Ending posts a world notification carrying this instance and ShowDialog by name; that method
    /// shows the localized laws title and text with the Mesopotamia courier.
    /// </summary>
    public class HistoryMesopotamiaLaws : GameEvent
    {
        public HistoryMesopotamiaLaws()
        {
        }

        public override void End()
        {
            UI.AddNotification(this, "icon_world", "menu_gray", "ShowDialog", LM.Get("history_event_mesopotamia_laws_title"), true);
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("history_event_mesopotamia_laws_title"), LM.Get("history_event_mesopotamia_laws_text"), "courier_mesopotamia", "top");
        }
    }
}
