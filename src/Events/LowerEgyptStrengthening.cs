/*
 * Adds a flat 50 to the army of ED01's society and announces it, starting only while that society
 * is independent.
 */
using UnityEngine;

namespace Events
{
    public class LowerEgyptStrengthening : GameEvent
    {
        private int _armyBonus = 50;

        public override bool CanWeStart()
        {
            var ed01 = GC.Egypt.Cells["ED01"];
            return ed01.HasSociety && ed01.SocietyContext.ControlType == SocietyControlType.Independent;
        }

        public override void Begin()
        {
            // No recheck here; relies on CanWeStart having found a society on ED01.
            GC.Egypt.Cells["ED01"].SocietyContext.Army += _armyBonus;

            PlaySoundInQueue(EventSoundType.Popup, true);
            UI.CreateDialog(this, LM.Get("event_lower_egypt_strengthening_title"),
                LM.Get("event_lower_egypt_strengthening_text", _armyBonus),
                "courier_primitive_egypt", "top");
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }
    }
}
