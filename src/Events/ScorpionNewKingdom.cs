/*
 * Waits one turn, then grants culture equal to the current culture production per turn and shows
 * the amount. EgyptConquerTrial.End starts it after a win.
 */
using Newtonsoft.Json;

namespace Events
{
    public class ScorpionNewKingdom : GameEvent
    {
        public ScorpionNewKingdom()
        {
        }

        public override void Begin()
        {
            Duration = 1;
        }

        public override void Step()
        {
            Duration--;
        }

        public override void End()
        {
            // The value is read when the event ends, not when it starts.
            var culture = Global.GetCultureProductionByTurn();
            Global.AbsolutBonusSet(this, "culture", culture, "events");
            PlaySoundInQueue(EventSoundType.Popup, true);
            UI.CreateDialog(this, LM.Get("event_scorpion_new_kingdom_title"), LM.Get("event_scorpion_new_kingdom_text", culture), "king_scorpion", "left");
            UI.AddCloseButton();
            UI.ShowDialog();
        }
    }
}
