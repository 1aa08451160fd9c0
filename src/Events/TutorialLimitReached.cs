/*
 * Shows a one-time tip when population first equals its limit. Begin sets the globals flag that
 * CanWeStart checks, so the event never starts again, and adds a notification whose ShowDialog
 * includes the houses limit modifier.
 */
namespace Events
{
    public class TutorialLimitReached : GameEvent
    {
        public TutorialLimitReached()
        {
        }

        public override bool CanWeStart()
        {
            // Equality only: a population already above the limit does not start it.
            return !GC.Events["globals"].Get<bool>("is_first_limit_reached") && GC.Population == GC.PopulationLimit;
        }

        public override void Begin()
        {
            GC.Events["globals"].Set("is_first_limit_reached", true);
            UI.AddNotification(this, "icon_thoth", "menu_green", "ShowDialog", LM.Get("tutorial_limit_reached_title"), true);
        }

        public void ShowDialog()
        {
            UI.CreateDialog(this, LM.Get("tutorial_limit_reached_title"),
                            LM.Get("tutorial_limit_reached_text", LM.Get("tutorial_limit_reached_improvements"),
                                   GC.Improvements["houses"].PopulationLimitModifier),
                            "chief_teaches", "top", string.Empty);
            // The disable button is offered only in tutorial mode; DisableTutorial clears that
            // mode and marks the tutorial passed.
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
