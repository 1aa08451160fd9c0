/*
 * Runs a five-turn countdown that leads into EgyptConquerTrial, which Next names as the event that
 * follows. Begin posts a notification showing 5. Step counts down and opens the briefing dialog
 * once, at 3 turns left. ShowDialog and ShowInfo link to each other by method name.
 */
using System.Collections.Generic;

namespace Events
{
    public class PrepareEgyptConquer : GameEvent
    {
        public PrepareEgyptConquer()
        {
        }

        public override void Begin()
        {
            Duration = 5;
            UI.AddNotification(this, "icon_crown", "menu_violet", string.Empty, LM.Get("trial_egypt_conquer_prepare_notification", 5), true);
        }

        public override void Step()
        {
            Duration--;
            // Duration goes from 5 to 4 to 3, so the dialog appears after the second Step and
            // never again.
            if (Duration == 3)
            {
                PlaySoundInQueue(EventSoundType.Popup, true);
                ShowDialog();
            }
        }

        public void ShowDialog()
        {
            UI.CreateDialog(this, LM.Get("event_prepare_egypt_conquer_title"), LM.Get("event_prepare_egypt_conquer_text"), "king_scorpion", "left");
            UI.AddButton(LM.Get("quest_meaning_text"), LM.Get("quest_meaning_tooltip"), "ShowInfo");
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public void ShowInfo()
        {
            UI.CreateDialog(this, LM.Get("event_prepare_egypt_conquer_title"), LM.Get("event_prepare_egypt_conquer_info"), "king_scorpion", "left");
            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowDialog");
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public override List<string> Next()
        {
            return new List<string> {"EgyptConquerTrial"};
        }
    }
}
