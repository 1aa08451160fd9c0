using UnityEngine;

namespace Events
{
    /// <summary>
    /// End sets an absolute luxury bonus of _bonus under the events key, then posts a notification
    /// whose ShowDialog reports the same value.
    /// </summary>
    public class HistoryHorusPath : GameEvent
    {
        private float _bonus = 0.5f;

        public HistoryHorusPath()
        {
        }

        public override void End()
        {
            Global.AbsolutBonusSet(this, "luxury", _bonus, "events");
            UI.AddNotification(this, "icon_world", "menu_gray", "ShowDialog", LM.Get("history_event_horus_path_title"), true);
        }

        public void ShowDialog()
        {
            // The format 0.# keeps at most one decimal, so 0.5 shows as 0.5 and 1.0 as 1.
            UI.ShowDialog(LM.Get("history_event_horus_path_title"), LM.Get("history_event_horus_path_text", _bonus.ToString("0.#")), "courier_primitive_egypt", "top");
        }
    }
}
