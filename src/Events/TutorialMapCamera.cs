/*
 * Shows a one-turn camera tip: Begin sets Duration to 1 and adds an effect that opens ShowDialog,
 * and Step counts it down. DisableTutorial ends tutorial mode and restores what the tutorial held
 * back.
 */
namespace Events
{
    public class TutorialMapCamera : GameEvent
    {
        public TutorialMapCamera()
        {
        }

        public override void Begin()
        {
            Duration = 1;
            UI.AddEffect(this, "icon_thoth", "menu_green", "ShowDialog", LM.Get("tutorial_map_camera_title"), null);
        }

        public void ShowDialog()
        {
            UI.CreateDialog(this, LM.Get("tutorial_map_camera_title"), LM.Get("tutorial_map_mobile_camera_descr"),
                            "chief_teaches", "top", string.Empty);
            if (GC.Events["globals"].Get<bool>("tutorial_mode"))
            {
                UI.AddButton(LM.Get("button_disable_tutorial_text"), LM.Get("button_disable_tutorial_tooltip"), "DisableTutorial", true, false);
            }
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }


        public override void Step()
        {
            Duration--;
        }

        public void DisableTutorial()
        {
            GC.Events["globals"].Set("tutorial_mode", false);
            GlobalState.Instance.TutorialPassed = true;
            // Unlocks the worker, cult and tech buttons and resets the turn button text and its
            // lock.
            UI.UnlockButton("add_worker");
            UI.UnlockButton("del_worker");
            UI.UnlockButton("cult_actions");
            UI.UnlockButton("techs");
            UI.UnlockButton("cults");
            UI.SetTooltipLocked("add_worker", false);
            UI.SetTurnButtonTextKey("ui_bottom_end_turn_btn");
            UI.SetTurnButtonLocked(false);

            // Clears and unlocks the tooltip on the tutorial's exploring cell.
            var exploringCell = GC.City.Cells[Global.GetExploringCellForTutorial()];
            exploringCell.TooltipText = string.Empty;
            exploringCell.IsTooltipLocked = false;
            // Adds an explore task for every cell connected to the start cell, as
            // TutorialUnblockExplore does in tutorial mode.
            var neighbours = GC.CellConnections[Global.StartCell].ConnectedCellIds;
            foreach (var neighbour in neighbours)
            {
                Global.AddExploreTask(GC.City.Cells[neighbour]);
            }
        }
    }
}
