/*
 * Adds a culture reward when ExploreManager finds ED11 and ED12 both explored. Begin applies the
 * bonus and registers a notification naming ShowResult. The fresco comes from CurrentCell but the
 * button always targets ED11; e.g. exploring ED12 after ED11 shows ED12's fresco and moves the
 * camera to ED11.
 */
namespace Events
{
    public class LowerNubiaExplored : GameEvent
    {
        private string _title;
        private int _bonus;

        public LowerNubiaExplored()
        {
        }

        public override bool CanWeStart()
        {
            // Blocked while running or once ended.
            return !GC.Events["LowerNubiaExplored"].IsEnd && 
                   !GC.Events["LowerNubiaExplored"].IsRun;
        }

        public override void Begin()
        {
            this._bonus = Global.GetCultureBonusByTurn();
            GC.ResourcesContext["culture"].Count += _bonus;
            this._title = LM.Get("exploring_completed", (object) LM.Get("explored_lower_nubia"));
            UI.AddNotification(this, "icon_wedjat_blue", "menu_green", nameof (ShowResult), this._title);
        }

        public void ShowResult()
        {
            UI.CreateDialog(this, this._title, LM.Get("explored_lower_nubia_text", this._bonus), Global.GetFrescoByLand(this.CurrentCell), iconName: "exploring");
            UI.AddButton(LM.Get("button_move_text"), LM.Get("ui_find_region"), (System.Action) (() => UI.MoveCameraTo(GC.Egypt.Cells["ED11"])));
            UI.AddCloseButton();
            UI.ShowDialog();
        }
    }
}
