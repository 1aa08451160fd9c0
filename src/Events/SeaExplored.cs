/*
 * Adds a culture reward when ExploreManager explores any one of the cells EW01 to EW07. Begin
 * applies the bonus and registers a notification naming ShowResult. ShowResult prints the stored
 * bonus and uses CurrentCell, the sea cell just explored, for the fresco and camera.
 */
namespace Events
{
    public class SeaExplored : GameEvent
    {
        private string _title;
        private int _bonus;

        public SeaExplored()
        {
        }

        public override bool CanWeStart()
        {
            // Only the ended flag is checked here.
            return !GC.Events["SeaExplored"].IsEnd;
        }

        public override void Begin()
        {
            this._bonus = Global.GetCultureBonusByTurn();
            GC.ResourcesContext["culture"].Count += _bonus;
            this._title = LM.Get("exploring_completed", (object) LM.Get("explored_sea"));
            UI.AddNotification(this, "icon_wedjat_blue", "menu_green", nameof (ShowResult), this._title);
        }

        public void ShowResult()
        {
            UI.CreateDialog(this, this._title, LM.Get("explored_sea_text", this._bonus), Global.GetFrescoByLand(this.CurrentCell), iconName: "exploring");
            UI.AddButton(LM.Get("button_move_text"), LM.Get("ui_find_region"), (System.Action) (() => UI.MoveCameraTo(this.CurrentCell)));
            UI.AddCloseButton();
            UI.ShowDialog();
        }
    }
}
