/*
 * Frees every non-independent libyan or asian society on the Egypt map from the player. CanWeStart
 * lets the event start only when at least one such cell exists. Begin makes each matched society
 * independent, gives it a random relationship level and removes the worker from every matched
 * cell. It then plays a negative sound and shows a dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Events
{
    public class LibyaLost : GameEvent
    {
        public LibyaLost() : base()
        {
        }
        
        public override bool CanWeStart()
        {
            return GC.Egypt.Cells.Values.Any(x => x.HasSociety && x.SocietyContext.ControlType != SocietyControlType.Independent && (x.SocietyContext.RaceId == "libyan" || x.SocietyContext.RaceId == "asian"));
        }

        public override void Begin()
        {
            // A society can cover several cells, so done holds the ids already freed; each society
            // gets one level, but every cell still loses its worker.
            List<string> done = new List<string>();
            // The cells are materialised before the loop; a lazy filter would skip the remaining
            // cells of a society already made independent, and those cells would keep their
            // workers.
            CellContext[] enemy = GC.Egypt.Cells.Values
                .Where(x => x.HasSociety && x.SocietyContext.ControlType != SocietyControlType.Independent && (x.SocietyContext.RaceId == "libyan" || x.SocietyContext.RaceId == "asian"))
                .ToArray();
            for (int i = 0; i < enemy.Length; i++)
            {
                SocietyContext s = enemy[i].SocietyContext;
                if (!done.Contains(s.SocietyId))
                {
                    s.ControlType = SocietyControlType.Independent;
                    // Unity's integer Range excludes its upper bound, so the level is 0 to 29.
                    s.PlayerRelationship().Level = UnityEngine.Random.Range(0, 30);
                    done.Add(s.SocietyId);
                }
                enemy[i].RemoveWorker();
            }

            PlaySoundInQueue(EventSoundType.Negative, true);
            UI.CreateDialog(this, LM.Get("event_libya_lost_title"), LM.Get("event_libya_lost_text"), "army_escape2", "top", string.Empty);
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }
    }
}
