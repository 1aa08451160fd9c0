/*
 * End posts a world notification bound to this instance and naming ShowDialog; unlike most sibling
 * events its text keys have no event_ part in them.
 */
using UnityEngine;

namespace Events
{
    public class HistoryCuneiformInvention : GameEvent
    {
        public HistoryCuneiformInvention()
        {
        }

        public override void End()
        {
            UI.AddNotification(this, "icon_world", "menu_gray", "ShowDialog", LM.Get("history_cuneiform_invention_title"), true);
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("history_cuneiform_invention_title"), LM.Get("history_cuneiform_invention_text"), "courier_primitive_mesopotamia", "top");
        }
    }
}
