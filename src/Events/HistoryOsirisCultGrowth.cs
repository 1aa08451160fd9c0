using UnityEngine;

namespace Events
{
    /// <summary>
    /// End reads a turn-based culture bonus from Global, adds it to the culture count, plays a
    /// popup sound, and shows a closable dialog at once instead of posting a notification.
    /// </summary>
    public class HistoryOsirisCultGrowth : GameEvent
    {
        /// <summary>
        /// Zero until End stores it, so ShowDialog reports the amount actually added.
        /// </summary>
        private int _bonus;

        public HistoryOsirisCultGrowth()
        {
        }

        public override void End()
        {
            _bonus = Global.GetCultureBonusByTurn();
            GC.ResourcesContext["culture"].Count += _bonus;
            PlaySoundInQueue(EventSoundType.Popup);
            ShowDialog();
        }

        public void ShowDialog()
        {
            UI.CreateDialog(this, LM.Get("history_event_osiris_cult_growth_title"), LM.Get("history_event_osiris_cult_growth_text", _bonus), "cult_osiris", "left");
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }
    }
}
