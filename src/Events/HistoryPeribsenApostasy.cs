using UnityEngine;

namespace Events
{
    /// <summary>
    /// Ending posts a walls-icon notification bound to this instance and the method name
    /// ShowDialog, which shows the localized apostasy title and text with the civil war image.
    /// </summary>
    public class HistoryPeribsenApostasy : GameEvent
    {
        public HistoryPeribsenApostasy()
        {
        }

        public override void End()
        {
            UI.AddNotification(this, "icon_walls", "menu_gray", "ShowDialog", LM.Get("history_event_peribsen_apostasy_title"), true);
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("history_event_peribsen_apostasy_title"), LM.Get("history_event_peribsen_apostasy_text"), "civil_war", "top");
        }
    }
}
