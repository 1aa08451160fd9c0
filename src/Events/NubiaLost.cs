/*
 * Frees every non-independent nubian society on the Egypt map. Each such society becomes
 * independent with a random level of 0–49, and each matched cell loses its worker. Cell ED11 is
 * then given a level of 0–29 and loses its worker as well. Finally a negative sound plays and a
 * dialog is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Events
{
    public class NubiaLost : GameEvent
    {
        public NubiaLost() : base()
        {
        }

        public override bool CanWeStart()
        {
            return GC.Egypt.Cells.Values.Any(x => x.HasSociety && x.SocietyContext.ControlType != SocietyControlType.Independent && x.SocietyContext.RaceId == "nubian");
        }

        public override void Begin()
        {
            List<string> done = new List<string>();
            // This filter is materialised, as in the libyan event, so that making a society
            // independent does not drop its remaining cells from the loop.
            CellContext[] enemy = GC.Egypt.Cells.Values.Where(x => x.HasSociety && x.SocietyContext.ControlType != SocietyControlType.Independent && x.SocietyContext.RaceId == "nubian").ToArray();
            for (int i = 0; i < enemy.Length; i++)
            {
                SocietyContext s = enemy[i].SocietyContext;
                // done stops a society that spans several cells from being re-rolled once per
                // cell.
                if (!done.Contains(s.SocietyId))
                {
                    s.ControlType = SocietyControlType.Independent;
                    s.PlayerRelationship().Level = UnityEngine.Random.Range(0, 50);
                    done.Add(s.SocietyId);
                }
                enemy[i].RemoveWorker();
            }
            // ED11 is handled whatever its race or control type, and this requires ED11 to hold a
            // society.
            GC.Egypt.Cells["ED11"].SocietyContext.PlayerRelationship().Level = UnityEngine.Random.Range(0, 30);
            GC.Egypt.Cells["ED11"].RemoveWorker();

            PlaySoundInQueue(EventSoundType.Negative, true);
            UI.CreateDialog(this, LM.Get("event_nubia_lost_title"), LM.Get("event_nubia_lost_text"), "army_escape1", "top", string.Empty);
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }
    }
}
