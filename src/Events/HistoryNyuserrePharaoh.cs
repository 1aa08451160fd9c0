using UnityEngine;

namespace Events
{
    /// <summary>
    /// End adds _bonus to the culture resource count at once, then posts a notification whose
    /// ShowDialog formats the same _bonus into its text.
    /// </summary>
    public class HistoryNyuserrePharaoh : GameEvent
    {
        /// <summary>
        /// Shared by the culture gain and the text, so with 10 both show 10.
        /// </summary>
        private int _bonus = 10;

        public HistoryNyuserrePharaoh()
        {
        }

        public override void End()
        {
            GC.ResourcesContext["culture"].Count += this._bonus;
            UI.AddNotification(this, "icon_pyramids", "menu_gray", "ShowDialog", LM.Get("history_event_nyuserre_pharaoh_title"), true);
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("history_event_nyuserre_pharaoh_title"), LM.Get("history_event_nyuserre_pharaoh_text", _bonus), "priests_offering_sun", "top");
        }
    }
}
