/*
 * End posts a pyramid-icon notification bound to this instance and the string ShowDialog, which
 * later shows the localized Mankaure title and text with the funeral image.
 */
using UnityEngine;

namespace Events
{
    public class HistoryMankaureAndHisWife : GameEvent
    {
        public HistoryMankaureAndHisWife()
        {
        }

        public override void End()
        {
            UI.AddNotification(this, "icon_pyramids", "menu_gray", "ShowDialog", LM.Get("history_event_mankaure_and_his_wife_title"), true);
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("history_event_mankaure_and_his_wife_title"), LM.Get("history_event_mankaure_and_his_wife_text"), "priests_funeral", "top");
        }
    }
}
