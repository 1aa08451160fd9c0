using UnityEngine;

namespace Events
{
    /// <summary>
    /// Works in Begin rather than End: it adds _bonus to the culture count at once, plays a neutral
    /// sound, and shows a closable dialog immediately with no notification.
    /// </summary>
    public class HistorySargon : GameEvent
    {
        /// <summary>
        /// Used both as the culture gain and in the text, so with 1000 the dialog shows 1000.
        /// </summary>
        private int _bonus = 1000;

        public HistorySargon()
        {
        }

        public override void Begin()
        {
            GC.ResourcesContext["culture"].Count += this._bonus;
            PlaySoundInQueue(EventSoundType.Neutral);
            ShowDialog();
        }

        public void ShowDialog()
        {
            UI.CreateDialog(this, LM.Get("history_event_sargon_title"), LM.Get("history_event_sargon_text", _bonus), "sargon", "left");
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }
    }
}
