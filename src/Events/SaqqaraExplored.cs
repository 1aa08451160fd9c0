/*
 * Adds a culture reward when ExploreManager finds all twelve listed MS and MV cells explored.
 * Begin applies the bonus at most once per instance and registers a notification naming
 * ShowResult. ShowResult uses the city cell MS05 for the fresco and the camera button, not
 * CurrentCell.
 */
namespace Events
{
    public class SaqqaraExplored : GameEvent
    {
        private string _title;
        /// <summary>
        /// Replaced in Begin before it is added or shown; 5 only appears if ShowResult runs without
        /// Begin.
        /// </summary>
        private int _bonus = 5;
        /// <summary>
        /// Per instance and not saved, so it starts false again for each new game.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        private bool _eventStarted;

        public SaqqaraExplored()
        {
        }

        public override bool CanWeStart()
        {
            return !GC.Events["SaqqaraExplored"].IsEnd && 
                   !GC.Events["SaqqaraExplored"].IsRun;
        }

        public override void Begin()
        {
            // A second Begin on the same instance returns here, so the bonus is not added twice.
            if (_eventStarted)
                return;
            _eventStarted = true;
            this._bonus = Global.GetCultureBonusByTurn();
            GC.ResourcesContext["culture"].Count += this._bonus;
            this._title = LM.Get("exploring_completed", LM.Get("explored_all_saqqara"));
            UI.AddNotification(this, "icon_wedjat_blue", "menu_green", nameof (ShowResult), this._title);
        }

        public void ShowResult()
        {
            UI.CreateDialog(this, this._title, LM.Get("explored_all_saqqara_text", this._bonus), Global.GetFrescoByLand(GC.City.Cells["MS05"]), iconName: "exploring");
            UI.AddButton(LM.Get("button_move_text"), LM.Get("ui_find_region"), () => UI.MoveCameraTo(GC.City.Cells["MS05"]));
            UI.AddCloseButton();
            UI.ShowDialog();
        }
    }
}
