/*
 * Unlocks the cults button and adds a notification that opens the unblock-cults dialog. In
 * tutorial mode the dialog also offers DisableTutorial, which ends tutorial mode and marks the
 * tutorial passed.
 */
namespace Events
{
    public class TutorialUnblockCults : GameEventWithUtils
    {
        public TutorialUnblockCults()
        {
        }

        public override void Begin()
        {
            UI.UnlockButton("cults");
            UI.AddNotification(this, "icon_thoth", "menu_green", "ShowDialog", LM.Get("tutorial_unblock_cults_title"), true);
        }

        public void ShowDialog()
        {
            UI.CreateDialog(this, LM.Get("tutorial_unblock_cults_title"), LM.Get("tutorial_unblock_cults_text"),
                            "chief_teaches", "top", string.Empty);
            // Outside tutorial mode only the close button is added.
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
