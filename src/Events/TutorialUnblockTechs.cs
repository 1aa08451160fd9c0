/*
 * Unlocks the techs button and adds a notification for the techs dialog. In tutorial mode that
 * dialog offers DisableTutorial, which ends tutorial mode and marks the tutorial passed.
 */
namespace Events
{
    public class TutorialUnblockTechs : GameEvent
    {
        public TutorialUnblockTechs()
        {
        }

        public override void Begin()
        {
            // The button is unlocked whatever the tutorial mode.
            UI.UnlockButton("techs");
            UI.AddNotification(this, "icon_thoth", "menu_green", "ShowDialog", LM.Get("tutorial_unblock_techs_title"), true);
        }

        public void ShowDialog()
        {
            UI.CreateDialog(this, LM.Get("tutorial_unblock_techs_title"), LM.Get("tutorial_unblock_techs_descr"),
                            "chief_teaches", "top", string.Empty);
            if (GC.Events["globals"].Get<bool>("tutorial_mode"))
            {
                UI.AddButton(LM.Get("button_disable_tutorial_text"), LM.Get("button_disable_tutorial_tooltip"), "DisableTutorial", true, false);
            }
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public void DisableTutorial()
        {
            GC.Events["globals"].Set("tutorial_mode", false);
            GlobalState.Instance.TutorialPassed = true;
        }
    }
}
