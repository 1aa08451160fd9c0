/*
 * Unlocks the add and remove worker buttons in every mode, but adds the notification for its
 * dialog only in tutorial mode; the dialog has no disable option.
 */
namespace Events
{
    public class TutorialUnblockWorkers : GameEventWithUtils
    {
        public TutorialUnblockWorkers()
        {
        }

        public override void Begin()
        {
            UI.UnlockButton("add_worker");
            UI.UnlockButton("del_worker");
            if (GC.Events["globals"].Get<bool>("tutorial_mode"))
            {
                UI.AddNotification(this, "icon_egyptian_man", "menu_gray", "ShowDialog", LM.Get("tutorial_unblock_workers_title"), true);
            }
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("tutorial_unblock_workers_title"),
                          LM.Get("tutorial_unblock_workers_descr"),
                          "happy-4", "top", null);
        }
    }
}
