/*
 * End resolves region EV01's localized title into _targetLands, adds a population modifier of 20
 * to Egypt's EV01 cell, and posts a notification.
 */
using UnityEngine;

namespace Events
{
    public class HistoryCannanTribes : GameEvent
    {
        /// <summary>
        /// Null until End runs; ShowDialog formats it into the text.
        /// </summary>
        private string _targetLands;

        public HistoryCannanTribes()
        {
        }

        public override void End()
        {
            _targetLands = LM.Get(GC.Regions["EV01"].Title);
            GC.Egypt.Cells["EV01"].AddPopulationModifier(20);
            UI.AddNotification(this, "icon_world", "menu_gray", "ShowDialog", LM.Get("history_event_cannan_tribes_title"), true);
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("history_event_cannan_tribes_title"), LM.Get("history_event_cannan_tribes_text", _targetLands), "courier_mesopotamia", "top");
        }
    }
}
