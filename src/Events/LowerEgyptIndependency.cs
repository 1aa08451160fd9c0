/*
 * Turns each still-independent society on ED01–ED03 into its own chiefdom with extra army, and
 * starts only while ED01 is independent.
 */
using UnityEngine;

namespace Events
{
    public class LowerEgyptIndependency : GameEvent
    {
        private int _armyBonus = 30;

        public override bool CanWeStart()
        {
            var ed01 = GC.Egypt.Cells["ED01"];
            return ed01.HasSociety && ed01.SocietyContext.ControlType == SocietyControlType.Independent;
        }

        public override void Begin()
        {
            FreeRegion(GC.Egypt.Cells["ED01"]);
            FreeRegion(GC.Egypt.Cells["ED02"]);
            FreeRegion(GC.Egypt.Cells["ED03"]);

            var cost = LM.Get("event_lower_egypt_independency_cost", _armyBonus);
            // Picks text 2 when globals has no trial_finish_2 result (null or empty), and text 1
            // otherwise.
            var eventText = string.IsNullOrEmpty(GC.Events["globals"].Get<string>("trial_finish_2"))
                ? LM.Get("event_lower_egypt_independency_text_2", cost)
                : LM.Get("event_lower_egypt_independency_text_1", cost);

            PlaySoundInQueue(EventSoundType.Popup, true);
            UI.CreateDialog(this, LM.Get("event_lower_egypt_independency_title"), eventText,
                "courier_primitive_egypt", "top");
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        private void FreeRegion(CellContext cell)
        {
            if (cell.HasSociety && cell.SocietyContext.ControlType == SocietyControlType.Independent)
            {
                // The new cult id comes from the cell id, e.g. ED02 becomes ed02_chiefdom; cells
                // that are controlled or have no society are left alone.
                cell.SocietyContext.CultId = cell.ID.ToLowerInvariant() + "_chiefdom";
                cell.SocietyContext.Army += _armyBonus;
            }
        }
    }
}
