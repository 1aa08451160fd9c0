/*
 * Adds the constant bonus of 2 to decentralization, then plays a neutral sound and shows a dialog
 * whose text receives the same bonus value.
 */
using System;

namespace Events
{
    public class RiseOfPepi : GameEvent
    {
        const int _bonus = 2;

        public RiseOfPepi() : base()
        {
        }
        
        public override void Begin()
        {
            GC.AddToDecentralization(_bonus);
            PlaySoundInQueue(EventSoundType.Neutral, true);
            UI.CreateDialog(this, LM.Get("event_rise_of_pepi_title"), LM.Get("event_rise_of_pepi_text", _bonus), "king_pepyii", "left", string.Empty);
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }
    }
}
