/*
 * Replaces four Egypt cells with two new two-cell societies. ED09 and ED10 become upper_egypt_1 at
 * a level of 70–89, and ED07 and ED08 become upper_egypt_2 at 0–49. Afterwards a negative dialog
 * is shown.
 */
using System;

namespace Events
{
    public class UpperEgyptLost : GameEvent
    {
        public UpperEgyptLost() : base()
        {
        }

        public override void Begin()
        {
            // ED09 ED10
            SocietyController.Instance.RemoveSociety(GC.Egypt.Cells["ED09"]);
            // Both old societies are removed before the new one is created on the first cell and
            // the second cell is added to it.
            SocietyController.Instance.RemoveSociety(GC.Egypt.Cells["ED10"]);
            SocietyContext s = SocietyController.Instance.CreateSocietyAtEgyptMap("ED09", "upper_egypt_1");
            s.PlayerRelationship().Level = UnityEngine.Random.Range(70, 90);
            SocietyController.Instance.AddCellToSociety(GC.Egypt.Cells["ED10"], s);
            // Turn runs after both cells belong to the new society.
            s.Turn();
            // ED07 ED08
            SocietyController.Instance.RemoveSociety(GC.Egypt.Cells["ED07"]);
            SocietyController.Instance.RemoveSociety(GC.Egypt.Cells["ED08"]);
            s = SocietyController.Instance.CreateSocietyAtEgyptMap("ED07", "upper_egypt_2");
            s.PlayerRelationship().Level = UnityEngine.Random.Range(0, 50);
            SocietyController.Instance.AddCellToSociety(GC.Egypt.Cells["ED08"], s);
            s.Turn();
            // The level is checked after Turn has run. Workers are removed only below 33, so a
            // level of 32 loses them and 33 keeps them.
            if (s.PlayerRelationship().Level < 33)
            {
                s.RemovePlayerWorkers();
            }

            PlaySoundInQueue(EventSoundType.Negative, true);
            UI.CreateDialog(this, LM.Get("event_upper_egypt_lost_title"), LM.Get("event_upper_egypt_lost_text"), "army_escape3", "top", string.Empty);
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }
    }
}
