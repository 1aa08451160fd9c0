/*
 * End stores region EV01's localized title in _targetLands, adds a population modifier of 5 to
 * Egypt's EV01 cell, and posts a notification.
 */
using UnityEngine;

namespace Events
{
    public class HistoryLevantCities : GameEvent
    {
        /// <summary>
        /// Null until End runs; ShowDialog inserts it into the text.
        /// </summary>
        private string _targetLands;

        public HistoryLevantCities()
        {
        }

        public override void End()
        {
            _targetLands = LM.Get(GC.Regions["EV01"].Title);
            GC.Egypt.Cells["EV01"].AddPopulationModifier(5);
            UI.AddNotification(this, "icon_world", "menu_gray", "ShowDialog", LM.Get("history_event_levant_cities_title"), true);
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("history_event_levant_cities_title"), LM.Get("history_event_levant_cities_text", _targetLands), "courier_mesopotamia", "top");
        }
    }
}
