/*
 * Adds a culture reward when ExploreManager explores an Egypt-map cell whose society has race
 * "libyan" and whose id lacks the "ED" prefix. Begin adds the bonus and registers a notification
 * naming ShowResult. ShowResult prints the stored bonus and points the fresco and camera at
 * CurrentCell.
 */
namespace Events
{
    public class LibyansExplored : GameEvent
    {
        private string _title;
        private int _bonus;

        public LibyansExplored()
        {
        }

        public override bool CanWeStart()
        {
            // Only the ended flag is checked here.
            return !GC.Events["LibyansExplored"].IsEnd;
        }

        public override void Begin()
        {
            this._bonus = Global.GetCultureBonusByTurn();
            GC.ResourcesContext["culture"].Count += _bonus;
            this._title = LM.Get("exploring_completed", (object) LM.Get("explored_libyans"));
            UI.AddNotification(this, "icon_wedjat_blue", "menu_green", nameof (ShowResult), this._title);
        }

        public void ShowResult()
        {
            UI.CreateDialog(this, this._title, LM.Get("explored_libyans_text", this._bonus), Global.GetFrescoByLand(this.CurrentCell), iconName: "exploring");
            UI.AddButton(LM.Get("button_move_text"), LM.Get("ui_find_region"), (System.Action) (() => UI.MoveCameraTo(this.CurrentCell)));
            UI.AddCloseButton();
            UI.ShowDialog();
        }
    }
}
