/*
 * Opened by the fourth reform of PyramidsAgeTrial. Applies a food absolute bonus of -4 and a
 * culture bonus equal to the current culture production per turn. The dialog shows both values,
 * and its back button reopens the trial through GoToTrial.
 */
using System.Collections.Generic;

namespace Events
{
    public class ReformIncreaseCultRa : GameEvent
    {
        private int _temples = 3;
        private int _buff = 5;
        private int _debuff = 4;
        private List<string> _regions = new List<string>{"ED01", "ED02", "ED04", "ED05", "ED06", "ED07", "ED08", "ED09", "ED10"};

        public override void Begin()
        {
            // _debuff is stored as a positive number and negated here, so the dialog text shows it
            // as 4.
            Global.AbsolutBonusSet(this, ResourceType.Food, -_debuff, "events");

            int bonus = Global.GetCultureProductionByTurn();

            Global.AbsolutBonusSet(this, ResourceType.Culture, bonus, "events");

            PlaySoundInQueue(EventSoundType.Positive, true);

            UI.CreateDialog(this, LM.Get("event_reform_increase_cult_ra_title"),
                            LM.Get("event_reform_increase_cult_ra_text", bonus, _debuff), "cult_ra", "left");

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
