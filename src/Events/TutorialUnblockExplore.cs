/*
 * Introduces exploring: in tutorial mode Begin adds explore tasks for the cells next to the start
 * cell, then a notification opens the explore dialog. DisableTutorial ends tutorial mode and
 * unlocks what the tutorial held back.
 */
namespace Events
{
    public class TutorialUnblockExplore : GameEvent
    {
        public TutorialUnblockExplore()
        {
        }

        public override void Begin()
        {
            if (GC.Events["globals"].Get<bool>("tutorial_mode"))
            {
                // The neighbours come from GC.CellConnections for Global.StartCell, and each
                // becomes an explore task on a city cell.
                var neighbours = GC.CellConnections[Global.StartCell].ConnectedCellIds;
                foreach (var neighbour in neighbours)
                {
                    Global.AddExploreTask(GC.City.Cells[neighbour]);
                }
            }
            UI.AddNotification(this, "icon_thoth", "menu_green", "ShowDialog", LM.Get("tutorial_unblock_explore_title"), true);
        }

        public void ShowDialog()
        {
            UI.CreateDialog(this, LM.Get("tutorial_unblock_explore_title"), LM.Get("tutorial_unblock_explore_descr"),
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
            // Unlocks the worker, cult and tech buttons and the worker tooltip before the turn
            // button is restored below.
            UI.UnlockButton("add_worker");
            UI.UnlockButton("del_worker");
            UI.UnlockButton("cult_actions");
            UI.UnlockButton("techs");
            UI.UnlockButton("cults");
            UI.SetTooltipLocked("add_worker", false);
            var exploringCell = GC.City.Cells[Global.GetExploringCellForTutorial()];
            exploringCell.IsTooltipLocked = false;
            // The improvements task may be missing on that cell, so its tutorial tooltip is
            // cleared only when it is found.
            var task = exploringCell.FindTask("task_improvements_name");
            if (task != null)
            {
                task.TutorialTooltipText = null;
            }
            UI.SetTurnButtonTextKey("ui_bottom_end_turn_btn");
            UI.SetTurnButtonLocked(false);
        }
    }
}
