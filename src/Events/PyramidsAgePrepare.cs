/*
 * Two events of the Pyramids Age trial. PyramidsAgePrepare skips the trial when the game reports
 * trials as skipped, and otherwise posts a preparation notification. PyramidsAgeSnofruRise, when
 * it ends, plays a positive sound and opens a dialog. A button there switches to an info dialog,
 * which has a button back. The event then names three events that follow it.
 */
using System;
using System.Collections.Generic;

namespace Events
{
    public class PyramidsAgePrepare : GameEvent
    {
        public PyramidsAgePrepare() : base()
        {
        }
        
        public override void Begin()
        {
            if (GC.IsTrialSkipped())
            {
                GC.SkipTrial("trial_pyramids_age_title", false);
                // Returning here means no notification is posted for a skipped trial.
                return;
            }
            UI.AddNotification(this, "icon_pyramids", "menu_violet", string.Empty, LM.Get("trial_pyramids_age_prepare_title", 5), true);
        }
    }

    public class PyramidsAgeSnofruRise : GameEvent
    {
        public PyramidsAgeSnofruRise() : base()
        {
        }

        public override void End()
        {
            PlaySoundInQueue(EventSoundType.Positive, true);
            ShowPrepareDialog();
        }

        public void ShowPrepareDialog()
        {
            UI.CreateDialog(this, LM.Get("trial_pyramids_age_title_sneferu"), LM.Get("trial_pyramids_age_text_sneferu"), "king_snofru", "left", string.Empty);
            // The button names ShowInfoPrepare as a string, and ShowInfoPrepare names
            // ShowPrepareDialog the same way. Both method names must stay in step with these
            // strings.
            UI.AddButton(LM.Get("quest_meaning_text"), LM.Get("quest_meaning_tooltip"), "ShowInfoPrepare", true, false);
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public void ShowInfoPrepare()
        {
            UI.CreateDialog(this, LM.Get("trial_pyramids_age_title_sneferu"), LM.Get("trial_pyramids_age_info_sneferu"), "king_snofru", "left", string.Empty);
            // This back button reopens the first dialog, so the player can toggle between the two
            // until one is closed.
            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowPrepareDialog", true, false);
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public override List<string> Next()
        {
            // A new list is built on each call, in the order ForthDynastyPyramids, SnofruPlaces,
            // PyramidsAgeTrial.
            return new List<string> { "ForthDynastyPyramids", "SnofruPlaces", "PyramidsAgeTrial" };
        }
    }
}
