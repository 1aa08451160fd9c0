/*
 * Opened by the sixth reform of PyramidsAgeTrial. Grants an authority absolute bonus of 2 and
 * shows a positive dialog. Its back button reopens the trial's main dialog through GoToTrial.
 */
namespace Events
{
    public class ReformPharaohNames : GameEvent
    {
        private int _bonus = 2;
        public override void Begin()
        {
            Global.AbsolutBonusSet(this, ResourceType.Authority, _bonus, "events");

            PlaySoundInQueue(EventSoundType.Positive, true);

            UI.CreateDialog(this, LM.Get("event_reform_pharaoh_names_title"),
                            LM.Get("event_reform_pharaoh_names_text", _bonus), "pharaoh_speak", "top");

            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"),
                         "GoToTrial");

            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        /// <summary>
        /// Reached by name from the back button, and expects the trial event to be registered under
        /// "PyramidsAgeTrial".
        /// </summary>
        public void GoToTrial()
        {
            ((PyramidsAgeTrial) GC.Events["PyramidsAgeTrial"]).ShowDialog();
        }
    }
}
