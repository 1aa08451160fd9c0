/*
 * End only posts a world notification naming ShowDialog as a string; ShowDialog later displays the
 * localized China title and text with the Mesopotamia courier.
 */
using UnityEngine;

namespace Events
{
    public class HistoryChinaMisery : GameEvent
    {
        public HistoryChinaMisery()
        {
        }

        public override void End()
        {
            UI.AddNotification(this, "icon_world", "menu_gray", "ShowDialog", LM.Get("history_event_china_misery_title"), true);
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("history_event_china_misery_title"), LM.Get("history_event_china_misery_text"), "courier_mesopotamia", "top");
        }
    }
}
