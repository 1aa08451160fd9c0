/*
 * Adds a culture reward when ExploreManager explores cell EV01; it is started directly with
 * GC.RunEvent, not through RunEventOnce. Begin applies the bonus and registers a notification
 * naming ShowResult, which prints that bonus and uses CurrentCell for the fresco and camera.
 */
namespace Events
{
    public class SyriaExplored : GameEvent
    {
        private string _title;
        private int _bonus;

        public SyriaExplored()
        {
        }

        public override bool CanWeStart()
        {
            // Only the ended flag is checked here.
            return !GC.Events["SyriaExplored"].IsEnd;
        }

        public override void Begin()
        {
            this._bonus = Global.GetCultureBonusByTurn();
            GC.ResourcesContext["culture"].Count += _bonus;
            this._title = LM.Get("exploring_completed", (object) LM.Get("explored_syria"));
            UI.AddNotification(this, "icon_wedjat_blue", "menu_green", nameof (ShowResult), this._title);
        }

        public void ShowResult()
        {
            UI.CreateDialog(this, this._title, LM.Get("explored_syria_text", this._bonus), Global.GetFrescoByLand(this.CurrentCell), iconName: "exploring");
            UI.AddButton(LM.Get("button_move_text"), LM.Get("ui_find_region"), (System.Action) (() => UI.MoveCameraTo(this.CurrentCell)));
            UI.AddCloseButton();
            UI.ShowDialog();
        }
    }
}
