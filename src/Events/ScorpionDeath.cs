/*
 * Waits two turns, then applies a one-off authority penalty of 0.5 and shows it in a dialog.
 * EgyptConquerTrial.End starts it after a win.
 */
using Newtonsoft.Json;

namespace Events
{
    public class ScorpionDeath : GameEvent
    {
        public ScorpionDeath()
        {
        }

        public override void Begin()
        {
            Duration = 2;
        }

        public override void Step()
        {
            Duration--;
        }

        public override void End()
        {
            var authority = 0.5f;
            // The value is negated, so the bonus lowers authority.
            Global.AbsolutBonusSet(this, "authority", -authority, "events");
            PlaySoundInQueue(EventSoundType.Negative, true);
            UI.CreateDialog(this, LM.Get("event_scorpion_death_title"), LM.Get("event_scorpion_death_text", authority.ToString("0.#")), "unhappy-4", "top");
            UI.AddCloseButton();
            UI.ShowDialog();
        }
    }
}
