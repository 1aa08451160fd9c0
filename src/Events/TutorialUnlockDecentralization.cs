/*
 * Shows a decentralization tip for one turn. Begin sets Duration to 1 and queues Begin2, which
 * sets an extra tip on the decentralization resource and adds a notification. Step counts Duration
 * down, and LaterStep clears the tip.
 */
namespace Events
{
    public class TutorialUnlockDecentralization : GameEvent
    {
        public TutorialUnlockDecentralization()
        {
        }

        public override void Begin()
        {
            Duration = 1;
            UI.ExecuteInQueue("Begin2");
        }

        public void Begin2()
        {
            // Set here and removed in LaterStep, so the tip lasts only until the next later step.
            GC.ResourcesContext["decentralization"].SetExtraTip(LM.Get("tutorial_decentralization_unlocked_tooltip"));
            UI.AddNotification(this, "icon_thoth", "menu_green", "ShowDialog", LM.Get("tutorial_decentralization_unlocked_title"), true);
        }

        public override void Step()
        {
            Duration--;
        }

        public void ShowDialog()
        {
            UI.CreateDialog(this, LM.Get("tutorial_decentralization_unlocked_title"), LM.Get("tutorial_decentralization_unlocked_text"),
                            "chief_teaches", "top", string.Empty);
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public override void LaterStep()
        {
            GC.ResourcesContext["decentralization"].SetExtraTip(string.Empty);
        }
    }
}
