/*
 * Adds a culture reward when ExploreManager explores an Egypt-map cell whose society has race
 * "nubian", whatever the cell id. Begin applies the bonus and registers a notification naming
 * ShowResult. ShowResult prints the stored bonus and uses CurrentCell for the fresco and camera.
 */
namespace Events
{
    public class NubiansExplored : GameEvent
    {
        private string _title;
        private int _bonus;

        public NubiansExplored()
        {
        }

        public override bool CanWeStart()
        {
            // Only the ended flag is checked here.
            return !GC.Events["NubiansExplored"].IsEnd;
        }

        public override void Begin()
        {
            this._bonus = Global.GetCultureBonusByTurn();
            GC.ResourcesContext["culture"].Count += _bonus;
            this._title = LM.Get("exploring_completed", (object) LM.Get("explored_nubians"));
            UI.AddNotification(this, "icon_wedjat_blue", "menu_green", nameof (ShowResult), this._title);
        }

        public void ShowResult()
        {
            UI.CreateDialog(this, this._title, LM.Get("explored_nubians_text", this._bonus), Global.GetFrescoByLand(this.CurrentCell), iconName: "exploring");
            UI.AddButton(LM.Get("button_move_text"), LM.Get("ui_find_region"), (System.Action) (() => UI.MoveCameraTo(this.CurrentCell)));
            UI.AddCloseButton();
            UI.ShowDialog();
        }
    }
}
