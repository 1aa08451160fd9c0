/*
 * Adds a culture reward and reports it when ExploreManager finds every cell of the Egypt map
 * explored. Begin applies the bonus, builds the title, calls PlaySoundInQueue with Positive,
 * registers a notification naming ShowResult, then calls ShowResult itself. ShowResult reads the
 * _title and _bonus fields that Begin sets, so Begin must run first.
 */
namespace Events
{
    public class AllEgyptExplored : GameEvent
    {
        private string _title;
        private int _bonus;

        public AllEgyptExplored()
        {
        }

        public override bool CanWeStart()
        {
            // Returns false once this event's own GC.Events entry is ended or running.
            return !GC.Events["AllEgyptExplored"].IsEnd && 
                   !GC.Events["AllEgyptExplored"].IsRun;
        }

        public override void Begin()
        {
            // Kept in a field so the dialog text shows the same amount that was added.
            this._bonus = Global.GetCultureBonusByTurn();
            GC.ResourcesContext["culture"].Count += _bonus;
            this._title = LM.Get("exploring_completed", (object) LM.Get("explored_all_egypt"));
            this.PlaySoundInQueue(EventSoundType.Positive);
            UI.AddNotification(this, "icon_wedjat_blue", "menu_green", nameof (ShowResult), this._title);
            this.ShowResult();
        }

        public void ShowResult()
        {
            UI.CreateDialog(this, this._title, LM.Get("explored_all_egypt_text", this._bonus), Global.GetFrescoByLand(this.CurrentCell), iconName: "exploring");
            UI.AddButton(LM.Get("button_move_text"), LM.Get("ui_find_region"), (System.Action) (() => UI.MoveCameraTo(GC.Egypt.Cells["ED07"])));
            UI.AddCloseButton();
            UI.ShowDialog();
        }
    }
}
