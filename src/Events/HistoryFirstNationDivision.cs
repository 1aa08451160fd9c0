/*
 * On end a world notification is posted with this instance and the string ShowDialog, a name a
 * method rename would not update; ShowDialog shows the localized text.
 */
using UnityEngine;

namespace Events
{
    public class HistoryFirstNationDivision : GameEvent
    {
        public HistoryFirstNationDivision()
        {
        }

        public override void End()
        {
            UI.AddNotification(this, "icon_world", "menu_gray", "ShowDialog", LM.Get("history_event_first_nation_division_title"), true);
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("history_event_first_nation_division_title"), LM.Get("history_event_first_nation_division_text"), "courier_primitive_europe", "top");
        }
    }
}
