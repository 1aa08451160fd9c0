using System;
using System.Collections.Generic;
using System.Linq;

namespace Events
{
    /// <summary>
    /// The event fills the previously abandoned lands with tribes.
    /// </summary>
    public class MiddleEgyptLost : GameEvent
    {
        public MiddleEgyptLost() : base()
        {
        }

        /// <summary>
        /// Three levels are shared out: one low value (0–29) and two from 40–89. Each pick is
        /// removed from the list, so no value is used twice. For example, from {12, 55, 71}, ED06
        /// might take 55 and ED05 12, which leaves 71 for ED04.
        /// </summary>
        public override void Begin()
        {
            List<int> liberty = new List<int>() { UnityEngine.Random.Range(0, 30), UnityEngine.Random.Range(40, 90), UnityEngine.Random.Range(40, 90) };
            int l = liberty.RandomElement();
            liberty.Remove(l);
            // The old society is removed before a new one is built on the same cell from a fixed
            // template.
            SocietyController.Instance.RemoveSociety(GC.Egypt.Cells["ED06"]);
            SocietyContext s = SocietyController.Instance.CreateSocietyAtEgyptMap("ED06", "middle_egypt_1");
            s.PlayerRelationship().Level = l;
            // Turn runs once after the level is set and before the player's workers are removed.
            s.Turn();
            s.RemovePlayerWorkers();
            l = liberty.RandomElement();
            liberty.Remove(l);
            SocietyController.Instance.RemoveSociety(GC.Egypt.Cells["ED05"]);
            s = SocietyController.Instance.CreateSocietyAtEgyptMap("ED05", "middle_egypt_2");
            s.PlayerRelationship().Level = l;
            s.Turn();
            s.RemovePlayerWorkers();
            SocietyController.Instance.RemoveSociety(GC.Egypt.Cells["ED04"]);
            s = SocietyController.Instance.CreateSocietyAtEgyptMap("ED04", "middle_egypt_3");
            // After two removals one value is left, and First takes it.
            s.PlayerRelationship().Level = liberty.First();
            s.Turn();
            s.RemovePlayerWorkers();

            PlaySoundInQueue(EventSoundType.Negative, true);
            UI.CreateDialog(this, LM.Get("event_middle_egypt_lost_title"), LM.Get("event_middle_egypt_lost_text"), "army_escape3", "top", string.Empty);
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }
    }
}
