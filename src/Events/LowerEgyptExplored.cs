/*
 * Shows an explored_lower_egypt completion notice with no resource change. Begin builds the title
 * and registers a notification naming ShowResult. ShowResult looks up ED03 through GC.FindCell for
 * both the fresco and the camera button, so the dialog does not depend on CurrentCell.
 */
namespace Events
{
    public class LowerEgyptExplored : GameEvent
    {
        private string _title;

        public LowerEgyptExplored()
        {
        }

        public override bool CanWeStart()
        {
            return !GC.Events["LowerEgyptExplored"].IsEnd && 
                   !GC.Events["LowerEgyptExplored"].IsRun;
        }

        public override void Begin()
        {
            this._title = LM.Get("exploring_completed", (object) LM.Get("explored_lower_egypt"));
            UI.AddNotification(this, "icon_wedjat_blue", "menu_green", nameof (ShowResult), this._title);
        }

        public void ShowResult()
        {
            CellContext cell = GC.FindCell("ED03");
            UI.CreateDialog(this, this._title, LM.Get("explored_lower_egypt_text"), Global.GetFrescoByLand(cell), iconName: "exploring");
            // The lambda captures cell, so the button moves to the same ED03 looked up above.
            UI.AddButton(LM.Get("button_move_text"), LM.Get("ui_find_region"), (System.Action) (() => UI.MoveCameraTo(cell)));
            UI.AddCloseButton();
            UI.ShowDialog();
        }
    }
}
