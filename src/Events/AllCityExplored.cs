/*
 * Rewards exploring the whole city. Begin adds a culture bonus scaled by turn, posts a
 * notification and shows the result dialog at once. The dialog's button centres the camera on cell
 * ED03, and the notification can reopen the same dialog later through ShowResult.
 */
namespace Events
{
    public class AllCityExplored : GameEvent
    {
        private string _title;
        private int _bonus;
        /// <summary>
        /// Held per instance and not saved; after the first Begin, this instance
        /// skips the reward on later calls.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        private bool _eventStarted;

        public AllCityExplored()
        {
        }

        public override bool CanWeStart()
        {
            // Both checks are needed: the event may start only if its record is neither finished
            // nor already running.
            return !GC.Events["AllCityExplored"].IsEnd && !GC.Events["AllCityExplored"].IsRun;
        }

        public override void Begin()
        {
            if (_eventStarted)
            {
                return;
            }

            _eventStarted = true;

            // The bonus is kept in a field so the dialog, whether shown now or reopened later,
            // quotes the amount that was actually granted.
            _bonus = Global.GetCultureBonusByTurn();
            GC.ResourcesContext["culture"].Count += _bonus;

            _title = LM.Get("exploring_completed", LM.Get("exploring_all_city"));
            PlaySoundInQueue(EventSoundType.Positive);
            UI.AddNotification(this, "icon_wedjat_blue", "menu_green", nameof(ShowResult), _title);
            ShowResult();
        }

        public void ShowResult()
        {
            UI.CreateDialog(this, _title, LM.Get("exploring_all_city_text", _bonus), Global.GetFrescoByLand(CurrentCell), "top", "exploring");

            UI.AddButton(LM.Get("button_move_text"), LM.Get("ui_find_region"), () => UI.MoveCameraTo(GC.Egypt.Cells["ED03"]));

            UI.AddCloseButton();
            UI.ShowDialog(false);
        }
    }
}
