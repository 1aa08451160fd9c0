/*
 * Cells ED01 and ED02 leave the player. Each cell's society returns to its origin cult, becomes
 * independent, is given a fixed cult id and loses the worker on that cell. A negative dialog
 * follows.
 */
using System;

namespace Events
{
    public class LowerEgyptLost : GameEvent
    {
        public LowerEgyptLost() : base()
        {
        }
        
        public override void Begin()
        {
            // ReturnToOriginCult runs before CultId is assigned, so the fixed lower_egypt id set
            // afterwards is the value that remains.
            GC.Egypt.Cells["ED01"].SocietyContext.ReturnToOriginCult();
            GC.Egypt.Cells["ED01"].SocietyContext.ControlType = SocietyControlType.Independent;
            GC.Egypt.Cells["ED01"].SocietyContext.CultId = "lower_egypt_1";
            GC.Egypt.Cells["ED01"].RemoveWorker();
            GC.Egypt.Cells["ED02"].SocietyContext.ReturnToOriginCult();
            GC.Egypt.Cells["ED02"].SocietyContext.ControlType = SocietyControlType.Independent;
            GC.Egypt.Cells["ED02"].SocietyContext.CultId = "lower_egypt_2";
            GC.Egypt.Cells["ED02"].RemoveWorker();

            PlaySoundInQueue(EventSoundType.Negative, true);
            UI.CreateDialog(this, LM.Get("event_lower_egypt_lost_title"), LM.Get("event_lower_egypt_lost_text"), "army_escape3", "top", string.Empty);
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }
    }
}
