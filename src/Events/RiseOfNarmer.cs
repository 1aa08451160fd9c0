/*
 * Adds 200 army to the societies on ED07 and ED09 and announces it.
 */
using UnityEngine;

namespace Events
{
    public class RiseOfNarmer : GameEvent
    {
        private int _armyBonus = 200;

        public override void Begin()
        {
            GC.Egypt.Cells["ED07"].SocietyContext.Army += _armyBonus;
            GC.Egypt.Cells["ED09"].SocietyContext.Army += _armyBonus;

            PlaySoundInQueue(EventSoundType.Popup, true);
            UI.CreateDialog(this, LM.Get("event_rise_of_narmer_title"),
                LM.Get("event_rise_of_narmer_text", _armyBonus),
                "king_narmer", "left");

            // The move-camera button appears only if the player has already explored ED09.
            if (GC.Egypt.Cells["ED09"].IsExplored)
                UI.AddButton(LM.Get("button_move_text"), LM.Get("button_move_tooltip"),
                    () => UI.MoveCameraTo(GC.Egypt.Cells["ED09"]));

            UI.AddCloseButton();
            UI.ShowDialog(false);
        }
    }
}
