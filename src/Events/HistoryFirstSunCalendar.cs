/*
 * End posts a pyramid-icon notification naming ShowDialog as a string; that method opens the
 * localized sun calendar title and text with the sun offering image.
 */
using UnityEngine;

namespace Events
{
    public class HistoryFirstSunCalendar : GameEvent
    {
        public HistoryFirstSunCalendar()
        {
        }

        public override void End()
        {
            UI.AddNotification(this, "icon_pyramids", "menu_gray", "ShowDialog", LM.Get("history_event_first_sun_calendar_title"), true);
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("history_event_first_sun_calendar_title"), LM.Get("history_event_first_sun_calendar_text"), "priests_offering_sun", "top");
        }
    }
}
