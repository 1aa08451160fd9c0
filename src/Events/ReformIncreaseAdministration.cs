/*
 * Opened by the second reform of PyramidsAgeTrial. Grants a culture absolute bonus equal to the
 * culture produced per turn at the moment Begin runs. Its back button calls GoToTrial, which
 * reopens the trial's main dialog.
 */
using System;
using UnityEngine;

namespace Events
{
    public class ReformIncreaseAdministration : GameEvent
    {
        private int _bonus;
        public override void Begin()
        {
            // The value is read once here, so later growth in culture production does not change
            // _bonus.
            _bonus = Global.GetCultureProductionByTurn();

            Global.AbsolutBonusSet(this, ResourceType.Culture, _bonus, "events");

            PlaySoundInQueue(EventSoundType.Positive, true);

            UI.CreateDialog(this, LM.Get("event_reform_increase_administration_title"),
                            LM.Get("event_reform_increase_administration_text", _bonus), "nobles_men", "top");

            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"),
                         "GoToTrial");

            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public void GoToTrial()
        {
            ((PyramidsAgeTrial) GC.Events["PyramidsAgeTrial"]).ShowDialog();
        }
    }
}
