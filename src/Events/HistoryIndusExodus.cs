using UnityEngine;

namespace Events
{
    /// <summary>
    /// End only posts a world notification that names ShowDialog as a string; ShowDialog shows the
    /// localized Indus exodus title and text.
    /// </summary>
    public class HistoryIndusExodus : GameEvent
    {
        public HistoryIndusExodus()
        {
        }

        public override void End()
        {
            UI.AddNotification(this, "icon_world", "menu_gray", "ShowDialog", LM.Get("history_event_indus_exodus_title"), true);
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("history_event_indus_exodus_title"), LM.Get("history_event_indus_exodus_text"), "courier_mesopotamia", "top");
        }
    }
}
