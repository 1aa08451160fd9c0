/*
 * Adds a culture reward when ExploreManager finds the seven cells ED04 to ED10 all explored. Begin
 * applies the bonus and registers a notification naming ShowResult. ShowResult prints the stored
 * bonus and always uses ED09 for the fresco and camera, whichever of the seven cells was explored
 * last.
 */
namespace Events
{
    public class UpperEgyptExplored : GameEvent
    {
        private string _title;
        private int _bonus;

        public UpperEgyptExplored()
        {
        }

        public override bool CanWeStart()
        {
            // Blocked while running or once ended.
            return !GC.Events["UpperEgyptExplored"].IsEnd && 
                   !GC.Events["UpperEgyptExplored"].IsRun;
        }

        public override void Begin()
        {
            this._bonus = Global.GetCultureBonusByTurn();
            GC.ResourcesContext["culture"].Count += _bonus;
            this._title = LM.Get("exploring_completed", (object) LM.Get("explored_upper_egypt"));

            UI.AddNotification(this, "icon_wedjat_blue", "menu_green", nameof (ShowResult), this._title);
        }

        public void ShowResult()
        {
            UI.CreateDialog(this, this._title, LM.Get("explored_upper_egypt_text", this._bonus), Global.GetFrescoByLand(GC.Egypt.Cells["ED09"]), iconName: "exploring");
            UI.AddButton(LM.Get("button_move_text"), LM.Get("ui_find_region"), (System.Action) (() => UI.MoveCameraTo(GC.Egypt.Cells["ED09"])));
            UI.AddCloseButton();
            UI.ShowDialog();
        }
    }
}
