/*
 * Announces that Abydos has been explored. The event can start only while its own record is not
 * ended. Begin builds the title and posts a notification, and clicking that notification calls
 * ShowResult. ShowResult opens a dialog whose extra button moves the camera to the event's cell.
 */
namespace Events
{
    public class AbydosExplored : GameEvent
    {
        private string _title;

        public AbydosExplored()
        {
        }

        public override bool CanWeStart()
        {
            return !GC.Events["AbydosExplored"].IsEnd;
        }

        public override void Begin()
        {
            _title = LM.Get("exploring_completed", LM.Get("explored_abydos"));
            UI.AddNotification(this, "icon_wedjat_blue", "menu_green", nameof(ShowResult), _title);
        }

        public void ShowResult()
        {
            UI.CreateDialog(this, _title, LM.Get("explored_abydos_text"), Global.GetFrescoByLand(CurrentCell), "top", "exploring");

            UI.AddButton(LM.Get("button_move_text"), LM.Get("ui_find_region"), () => UI.MoveCameraTo(CurrentCell));

            UI.AddCloseButton();
            UI.ShowDialog(false);
        }
    }
}
