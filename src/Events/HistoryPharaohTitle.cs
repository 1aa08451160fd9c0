using UnityEngine;

namespace Events
{
    /// <summary>
    /// End posts a pyramid notification naming ShowDialog; that method opens the localized pharaoh
    /// title dialog with the pharaoh image at the top.
    /// </summary>
    public class HistoryPharaohTitle : GameEvent
    {
        public HistoryPharaohTitle()
        {
        }

        public override void End()
        {
            UI.AddNotification(this, "icon_pyramids", "menu_gray", "ShowDialog", LM.Get("history_event_pharaoh_title_title"), true);
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("history_event_pharaoh_title_title"), LM.Get("history_event_pharaoh_title_text"), "pharaoh_speak", "top");
        }
    }
}
