/*
 * Adds a culture reward when ExploreManager finds ED13 and ED14 both explored. Begin applies the
 * bonus and registers a notification naming ShowResult. The fresco comes from CurrentCell, while
 * the button always targets ED14; e.g. finishing with ED14 shows ED14's fresco, finishing with
 * ED13 shows ED13's.
 */
namespace Events
{
    public class UpperNubiaExplored : GameEvent
    {
        private string _title;
        private int _bonus;

        public UpperNubiaExplored()
        {
        }

        public override bool CanWeStart()
        {
            // Blocked while running or once ended.
            return !GC.Events["UpperNubiaExplored"].IsEnd && 
                   !GC.Events["UpperNubiaExplored"].IsRun;
        }

        public override void Begin()
        {
            this._bonus = Global.GetCultureBonusByTurn();
            GC.ResourcesContext["culture"].Count += _bonus;
            this._title = LM.Get("exploring_completed", (object) LM.Get("explored_upper_nubia"));
            UI.AddNotification(this, "icon_wedjat_blue", "menu_green", nameof (ShowResult), this._title);
        }

        public void ShowResult()
        {
            UI.CreateDialog(this, this._title, LM.Get("explored_upper_nubia_text", this._bonus), Global.GetFrescoByLand(this.CurrentCell), iconName: "exploring");
            UI.AddButton(LM.Get("button_move_text"), LM.Get("ui_find_region"), (System.Action) (() => UI.MoveCameraTo(GC.Egypt.Cells["ED14"])));
            UI.AddCloseButton();
            UI.ShowDialog();
        }
    }
}
