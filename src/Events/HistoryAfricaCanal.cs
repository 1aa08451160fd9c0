/*
 * Ending the event adds _bonus to the trade modifier at once, then posts a notification whose
 * ShowDialog formats the same _bonus into its text.
 */
using UnityEngine;

namespace Events
{
    public class HistoryAfricaCanal : GameEvent
    {
        /// <summary>
        /// One value feeds both the trade change and the dialog text, so with 5 the dialog shows 5.
        /// </summary>
        private int _bonus = 5;

        public HistoryAfricaCanal()
        {
        }

        public override void End()
        {
            Global.AddTradeModifier(this._bonus);
            UI.AddNotification(this, "icon_pyramids", "menu_gray", "ShowDialog", LM.Get("history_event_africa_canal_title"), true);
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("history_event_africa_canal_title"), LM.Get("history_event_africa_canal_text", this._bonus), "courier_egypt", "top");
        }
    }
}
