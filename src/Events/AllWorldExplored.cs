/*
 * Adds a culture reward and reports it when ExploreManager sees every travel completed and every
 * Egypt cell explored. Begin applies the bonus, builds the title, plays the positive sound,
 * registers a notification naming ShowResult and calls ShowResult directly. ShowResult depends on
 * the _title and _bonus that Begin stores.
 */
namespace Events
{
    public class AllWorldExplored : GameEvent
    {
        private string _title;
        private int _bonus;

        public AllWorldExplored()
        {
        }

        public override bool CanWeStart()
        {
            // Blocks a second start while running or after the event has ended.
            return !GC.Events["AllWorldExplored"].IsEnd && 
                   !GC.Events["AllWorldExplored"].IsRun;
        }

        public override void Begin()
        {
            this._bonus = Global.GetCultureBonusByTurn();
            GC.ResourcesContext["culture"].Count += _bonus;
            _title = LM.Get("exploring_completed", LM.Get("explored_all_world"));
            this.PlaySoundInQueue(EventSoundType.Positive);
            UI.AddNotification(this, "icon_wedjat_blue", "menu_green", nameof (ShowResult), this._title);
            this.ShowResult();
        }

        public void ShowResult()
        {
            // ExploreManager starts this event with a null cell, so ShowResult uses the fixed cell
            // ED07 for the fresco and the camera button, not CurrentCell.
            UI.CreateDialog(this, this._title, LM.Get("explored_all_world_text", this._bonus), Global.GetFrescoByLand(GC.Egypt.Cells["ED07"]), iconName: "exploring");
            UI.AddButton(LM.Get("button_move_text"), LM.Get("ui_find_region"), (System.Action) (() => UI.MoveCameraTo(GC.Egypt.Cells["ED07"])));
            UI.AddCloseButton();
            UI.ShowDialog();
        }
    }
}
