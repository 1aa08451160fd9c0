/*
 * Explores the source cell if it is still unexplored, centering the camera on it and posting a
 * notification. On cells with a society it also starts the tribe base event.
 */
using UnityEngine;

public class ExploreEffect : Effect {
    public ExploreEffect() { }

    protected override void ResolveEffect() {
        CellContext cell = GameContext.Current.City.Cells[Global.GetExploringCellForTutorial()];

        // Checked before Explore runs, since exploring changes IsExplored; only the tutorial's
        // chosen cell unblocks the tutorial.
        if (Source.Cell == cell && !cell.IsExplored) {
            GameContext.Current.RunEvent("TutorialUnblockExplore");
        }

        MapDragController.Instance.LookTo(null, Source.Cell, 1f);

        if (!Source.Cell.IsExplored) {
            Source.Cell.Explore();
            UserInterfaceProvider.AddNotification(Source.Cell, "icon_wedjat_blue", "menu_green", string.Empty, LocalizationManager.Get("notification_explore_done_text"));
        }

        // The start event runs when the cell has no active task or when the active task's final
        // event is not tribe_base_final.
        if (Source.Cell.HasSociety) {
            CellTaskContext quarry = Source.Cell.ActiveTask;
            if (quarry == null) {
                GameContext.Current.RunEvent("tribe_base_start", Source.Cell);
            } else if (quarry != null && quarry.FinalEventId != "tribe_base_final") {
                GameContext.Current.RunEvent("tribe_base_start", Source.Cell);
            }
        }
    }
}
