/*
 * Reports, with no resource change, that ExploreManager explored cell ED09; it is started
 * directly, without RunEventOnce. Begin only builds the title and registers a notification naming
 * ShowResult, which later reads that title and uses CurrentCell for the fresco and the camera
 * button.
 */
namespace Events
{
    public class HierakonpolisExplored : GameEvent
    {
        private string _title;

        public HierakonpolisExplored()
        {
        }

        public override bool CanWeStart()
        {
            // Only the ended flag is checked, not IsRun.
            return !GC.Events["HierakonpolisExplored"].IsEnd;
        }

        public override void Begin()
        {
            this._title = LM.Get("exploring_completed", (object) LM.Get("explored_hierakonpolis"));
            UI.AddNotification(this, "icon_wedjat_blue", "menu_green", nameof (ShowResult), this._title);
        }

        public void ShowResult()
        {
            UI.CreateDialog(this, this._title, LM.Get("explored_hierakonpolis_text"), Global.GetFrescoByLand(this.CurrentCell), iconName: "exploring");
            UI.AddButton(LM.Get("button_move_text"), LM.Get("ui_find_region"), (System.Action) (() => UI.MoveCameraTo(this.CurrentCell)));
            UI.AddCloseButton();
            UI.ShowDialog();
        }
    }
}
