/*
 * Adds a culture reward when ExploreManager explores an Egypt-map cell whose society has race
 * "asian" and whose id does not start with "ED". Begin applies the bonus and only registers a
 * notification naming ShowResult; ShowResult reads the stored title and bonus and points the
 * fresco and camera at CurrentCell.
 */
namespace Events
{
    public class AsiansExplored : GameEvent
    {
        private string _title;
        private int _bonus;

        public AsiansExplored()
        {
        }

        public override bool CanWeStart()
        {
            // Only the ended flag is checked here, not IsRun.
            return !GC.Events["AsiansExplored"].IsEnd;
        }

        public override void Begin()
        {
            this._bonus = Global.GetCultureBonusByTurn();
            GC.ResourcesContext["culture"].Count += _bonus;
            this._title = LM.Get("exploring_completed", (object) LM.Get("explored_asians"));
            UI.AddNotification(this, "icon_wedjat_blue", "menu_green", nameof (ShowResult), this._title);
        }

        public void ShowResult()
        {
            UI.CreateDialog(this, this._title, LM.Get("explored_asians_text", this._bonus), Global.GetFrescoByLand(this.CurrentCell), iconName: "exploring");
            UI.AddButton(LM.Get("button_move_text"), LM.Get("ui_find_region"), (System.Action) (() => UI.MoveCameraTo(this.CurrentCell)));
            UI.AddCloseButton();
            UI.ShowDialog();
        }
    }
}
