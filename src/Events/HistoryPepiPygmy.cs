using UnityEngine;

namespace Events
{
    /// <summary>
    /// End adds _bonus to the culture count straight away and posts a notification; the ShowDialog
    /// it names formats the same _bonus into the pygmy text.
    /// </summary>
    public class HistoryPepiPygmy : GameEvent
    {
        /// <summary>
        /// One value for both gain and text, so with 20 the dialog shows 20.
        /// </summary>
        private int _bonus = 20;

        public HistoryPepiPygmy()
        {
        }

        public override void End()
        {
            GC.ResourcesContext["culture"].Count += this._bonus;
            UI.AddNotification(this, "icon_pyramids", "menu_gray", "ShowDialog", LM.Get("history_event_pepi_pygmy_title"), true);
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("history_event_pepi_pygmy_title"), LM.Get("history_event_pepi_pygmy_text", _bonus), "pepi_pygmy", "top");
        }
    }
}
