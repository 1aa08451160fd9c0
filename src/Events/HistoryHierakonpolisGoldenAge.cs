using UnityEngine;

namespace Events
{
    /// <summary>
    /// End posts a walls-icon notification carrying this instance and the string ShowDialog; that
    /// method shows the localized Hierakonpolis golden age title and text at the top.
    /// </summary>
    public class HistoryHierakonpolisGoldenAge : GameEvent
    {
        public HistoryHierakonpolisGoldenAge()
        {
        }

        public override void End()
        {
            UI.AddNotification(this, "icon_walls", "menu_gray", "ShowDialog", LM.Get("history_event_hierakonpolis_golden_age_title"), true);
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("history_event_hierakonpolis_golden_age_title"), LM.Get("history_event_hierakonpolis_golden_age_text"), "courier_primitive_egypt", "top");
        }
    }
}
