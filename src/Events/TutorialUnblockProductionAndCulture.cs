
/*
 * Begin sets Duration to 1 and queues Begin2, which unlocks the production and culture resources.
 * In tutorial mode Begin2 also shows a dialog and adds an extra tip on production, which LaterStep
 * clears along with the turn tooltip.
 */
namespace Events
{
    public class TutorialUnblockProductionAndCulture : GameEvent
    {
        public TutorialUnblockProductionAndCulture()
        {
        }

        public override void Begin()
        {
            Duration = 1;
            UI.ExecuteInQueue("Begin2");
        }

        public void Begin2()
        {
            GC.ResourcesContext["production"].IsUnlocked = true;
            GC.ResourcesContext["culture"].IsUnlocked = true;
            if (GC.Events["globals"].Get<bool>("tutorial_mode"))
            {
                ShowDialog();
                // The tip is set only in tutorial mode, but LaterStep clears it either way.
                GC.ResourcesContext["production"].SetExtraTip(LM.Get("tutorial_prod_and_cult_stats_unlock"));
            }
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("tutorial_unblock_production_and_culture_title"),
                          LM.Get("tutorial_unblock_production_and_culture_descr"),
                          "happy-4", "top", null);
        }

        public override void LaterStep()
        {
            GC.ResourcesContext["production"].SetExtraTip(string.Empty);
            UI.SetTooltip("turn", string.Empty);
        }
    }
}
